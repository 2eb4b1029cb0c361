// Stand-in for the Lean Touch input asset: one finger read from the mouse each frame, and
// OnFingerTap raised when a short press is released.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean
{
    public class LeanFinger
    {
        public bool Up;
        public Vector2 ScreenPosition;
        public float Age;
    }

    public class LeanTouch : MonoBehaviour
    {
        public static List<LeanFinger> Fingers = new List<LeanFinger>();
        public static event Action<LeanFinger> OnFingerTap;
        public float TapThreshold = 0.2f;

        internal static void Reset()
        {
            Fingers.Clear();
            OnFingerTap = null;
        }

        void Update()
        {
            if (Fingers.Count > 0 && Fingers[0].Up)
            {
                Fingers.Clear();
            }
            // Only the left mouse button is read, as a single finger; the Lean Touch asset tracks
            // each touch as its own finger.
            if (Input.GetMouseButton(0))
            {
                if (Fingers.Count == 0)
                {
                    Fingers.Add(new LeanFinger());
                }
                Fingers[0].ScreenPosition = Input.mousePosition;
                Fingers[0].Age += Time.deltaTime;
            }
            else if (Fingers.Count > 0)
            {
                Fingers[0].Up = true;
                if (Fingers[0].Age <= TapThreshold && OnFingerTap != null)
                {
                    OnFingerTap(Fingers[0]);
                }
            }
        }
    }
}
