/*
 * Two seconds after its first update, searches the scene for the first physical object whose item
 * ID matches GiftID. It attaches a grab checker to that object, which reports GiftNumber to the
 * hint board once the item is held. Until a match is tagged, Update repeats the search every
 * frame, so an item that appears later is still found.
 */
using FistVR;
using UnityEngine;

namespace Modmas26
{
    public class Modmas26GiftSpawner : MonoBehaviour
    {
        public ModmasHintBoard HintBoard;
        public int GiftNumber;
        public string GiftID;

        private float WaitDelay = 2f;
        private bool HasTaggedItem = false;

        public void TagItem()
        {
            if (HasTaggedItem)
                return;

            FVRPhysicalObject[] allObjects = UnityEngine.Object.FindObjectsOfType<FVRPhysicalObject>();
            foreach (var obj in allObjects)
            {
                // Objects without a wrapper are skipped, and only the first match is tagged, even
                // when several objects share the ID.
                if (obj.ObjectWrapper != null && obj.ObjectWrapper.ItemID == GiftID)
                {
                    // An existing checker is reused and its fields are overwritten, so the last
                    // spawner to tag an item decides what it reports.
                    var checker = obj.GetComponent<Modmas26ItemGrabChecker>();
                    if (checker == null)
                    {
                        checker = obj.gameObject.AddComponent<Modmas26ItemGrabChecker>();
                    }

                    checker.HintBoard = this.HintBoard;
                    checker.HintIndex = this.GiftNumber;
                    checker.PO = obj;
                    HasTaggedItem = true;
                    break;
                }
            }
        }

        private void Update()
        {
            if (HasTaggedItem)
                return;

            if (WaitDelay > 0f)
            {
                WaitDelay -= Time.deltaTime;
            }
            else
                TagItem();

        }
    }
}
