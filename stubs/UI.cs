// Stand-ins for the UI and camera packages and assets the scripts use: uGUI's Image
// (UnityEngine.UI), TextMeshPro's text and dropdown (TMPro), Cinemachine's camera
// (Unity.Cinemachine) and the Outline asset (QuickOutline). They hold what is set; nothing is drawn.
using System;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        private float fill = 1;

        // 0..1, as in Unity.
        public float fillAmount
        {
            get => fill;
            set => fill = Math.Clamp(value, 0, 1);
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text;
    }

    public class TMP_Dropdown : Behaviour
    {
        public int value;
    }
}

namespace Unity.Cinemachine
{
    public class CinemachineCamera : Behaviour { }
}

public class Outline : MonoBehaviour { }
