/*
 * Interactive button that, when used, toggles the Bf object, hides OtherThing, plays a press
 * animation and plays a pooled sound at the button.
 */
using FistVR;
using UnityEngine;

namespace Modmas26
{
    public class Modmas26BattlefieldButton : FVRInteractiveObject
    {
        public GameObject Bf;
        public GameObject OtherThing;
        public Animator Anim;
        public string PressAnim;

        public AudioEvent Sound;
        public FVRPooledAudioType Type = FVRPooledAudioType.UIChirp;
        public override void SimpleInteraction(FVRViveHand hand)
        {
            bool wasActive = Bf.activeInHierarchy;
            Bf.SetActive(!wasActive);
            // OtherThing is hidden on every press, whether Bf has just been shown or hidden.
            OtherThing.SetActive(false);
            Anim.Play(PressAnim);
            SM.PlayCoreSound(Type, Sound, this.transform.position);
        }
    }
}
