/*
 * Shows the application version on this label, so version 1.0 appears as "V 1.0".
 */
using UnityEngine;
using TMPro;

public class VersionDisplay : MonoBehaviour
{
    private TextMeshProUGUI text;

    void Start()
    {
        text = GetComponent<TextMeshProUGUI>();
        text.text = "V " + Application.version;
    }
}
