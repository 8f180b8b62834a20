/*
 * Shootable gift source. The first qualifying hit plays a sound and emits particles, and the next
 * update spawns an item from the object spawn point. After a 0.5 second wait, it searches the
 * scene every frame for an object whose item ID matches GiftID. It attaches a grab checker that
 * reports GiftNumber to the hint board, then stops searching once one object is tagged.
 */
using Atlas.MappingComponents.Sandbox;
using FistVR;
using UnityEngine;

namespace Modmas26
{
    public class Modmas26GiftSpawnerShootable : MonoBehaviour, IFVRDamageable
    {
        #region Variables

        [Header("Hint Board")]
        public ModmasHintBoard HintBoard;
        public int GiftNumber;
        public string GiftID;

        [Header("Fallable Nut")]
        public ObjectSpawnPoint OSP;
        public ParticleSystem PSys;
        public AudioSource ASource;
        public AudioClip AClip;

        private float WaitDelay = 0.5f;
        private bool HasTaggedItem = false;
        private bool hasBeenShot = false;
        private bool hasSpawnedItem = false;

        public int NumParticles = 1;

        #endregion

        public void TagItem()
        {
            if (HasTaggedItem)
                return;

            FVRPhysicalObject[] allObjects = UnityEngine.Object.FindObjectsOfType<FVRPhysicalObject>();
            foreach (var obj in allObjects)
            {
                if (obj.ObjectWrapper != null && obj.ObjectWrapper.ItemID == GiftID)
                {
                    // An existing checker is reused, and its board and index are overwritten.
                    var checker = obj.GetComponent<Modmas26ItemGrabChecker>();
                    if (checker == null)
                    {
                        checker = obj.gameObject.AddComponent<Modmas26ItemGrabChecker>();
                    }

                    checker.HintBoard = HintBoard;
                    checker.HintIndex = GiftNumber;
                    checker.PO = obj;
                    HasTaggedItem = true;
                    break;
                }
            }
        }

        public void Damage(Damage d)
        {
            // Only melee, projectile and explosive hits count, and at least one damage total must
            // exceed 0.5. Example: 0.3 kinetic with 0.6 energetic qualifies, but 0.4 with 0.4 does
            // not.
            if (d.Class == FistVR.Damage.DamageClass.Melee || d.Class == FistVR.Damage.DamageClass.Projectile || d.Class == FistVR.Damage.DamageClass.Explosive)
                if (d.Dam_TotalKinetic > 0.5f || d.Dam_TotalEnergetic > 0.5f)
                {
                // Later hits after the first do nothing.
                if (hasBeenShot)
                        return;

                hasBeenShot = true;
                ASource.PlayOneShot(AClip);
                PSys.Emit(NumParticles);
                }
        }

        private void Update()
        {
            // Nothing happens until the object is shot, and nothing happens after an item has been
            // tagged.
            if (HasTaggedItem || !hasBeenShot)
                return;

            if (hasBeenShot && WaitDelay > 0f)
            {
                // This branch runs on every frame of the wait, so hasSpawnedItem keeps the spawn
                // to a single call.
                if (!hasSpawnedItem)
                {
                    hasSpawnedItem = true;
                    OSP.Spawn();
                }
                WaitDelay -= Time.deltaTime;
            }
            else
                TagItem();

        }
    }
}
