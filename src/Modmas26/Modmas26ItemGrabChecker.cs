/*
 * Watches one physical object and, the first time it is held, marks the hint at HintIndex as found
 * on the hint board.
 */
using FistVR;
using UnityEngine;

namespace Modmas26
{
    public class Modmas26ItemGrabChecker : MonoBehaviour
    {
        public ModmasHintBoard HintBoard;
        public int HintIndex;
        public FVRPhysicalObject PO;

        private bool HasBeenFound = false;

        private void Update()
        {
            if (HasBeenFound)
                return;

            if (PO != null && PO.IsHeld)
            {
                // With no board, HasBeenFound stays false and the check repeats every frame.
                if (HintBoard != null)
                {
                    HintBoard.MakeGiftFound(HintIndex);
                    HasBeenFound = true;
                }
            }
        }
    }
}
