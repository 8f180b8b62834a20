/*
 * Spawns one ammo box for the chosen round type at this object's position and rotation, three
 * seconds after it starts updating, and shapes the box for the chosen round class.
 */
using FistVR;
using UnityEngine;

namespace Modmas26
{
    public class Modmas26AmmoBoxSpawner : MonoBehaviour
    {
        public FireArmRoundType Type;
        public FireArmRoundClass Class;

        private float Delay = 3f;
        private bool HasSpawned = false;

        public void SpawnBox()
        {
            GameObject prefab = FistVR.AM.GetAmmoBox(Type);
            GameObject BoxObj = Object.Instantiate(prefab, this.transform.position, this.transform.rotation);
            CartridgeBox CBox = BoxObj.GetComponent<CartridgeBox>();
            CBox.ConfigureShapeForRoundType(Type, Class);
        }

        private void Update()
        {
            Delay -= Time.deltaTime;
            // HasSpawned limits this to a single box; Delay keeps falling afterwards but is no
            // longer acted on.
            if (Delay<0f && !HasSpawned)
            {
                SpawnBox();
                HasSpawned = true;
            }
        }
    }
}
