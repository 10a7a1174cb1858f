/*
 * Spins its GameObject every frame at a per-axis rate in degrees per second, either fixed or
 * randomized once at start.
 */
using UnityEngine;

namespace Crosstales.BadWord
{
   public class Rotator : MonoBehaviour
   {
      public bool Active = true;
      public Vector3 Speed;

      // random speed
      public bool RandomSpeed = false;

      // transform
      private Transform tf;
      private Vector3 speed;

      private void Start()
      {
         tf = this.transform;

         // Each axis gets a value between zero and its Speed component, picked once, so Speed.y 90
         // yields some y in 0 to 90 for the object's whole lifetime.
         if (RandomSpeed)
         {
            speed.x = Random.Range(0f, Speed.x);
            speed.y = Random.Range(0f, Speed.y);
            speed.z = Random.Range(0f, Speed.z);
         }
         else
         {
            speed = Speed;
         }
      }

      private void Update()
      {
         if (this.Active)
            tf.Rotate((speed.x * Time.deltaTime), (speed.y * Time.deltaTime), (speed.z * Time.deltaTime));
      }
   }
}
