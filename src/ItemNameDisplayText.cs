/*
 * Shows the name of whatever the player sees in a TextMeshPro label, set through the shared
 * EventManager's sight events and cleared when sight is lost.
 */
using TMPro;
using UnityEngine;

public class ItemNameDisplayText : MonoBehaviour
{
    private TextMeshProUGUI text;

    [SerializeField]
    private EventManager eventManager;

    void Start()
    {
        text = GetComponent<TextMeshProUGUI>();

        // The label starts blank until the first sight event.
        NullRecieved();
    }

    void OnEnable()
    {
        eventManager.OnSawSomething += ShowName;
        eventManager.OnNotSeeSomething += NullRecieved;
    }

    void OnDisable()
    {
        eventManager.OnSawSomething -= ShowName;
        eventManager.OnNotSeeSomething -= NullRecieved;
    }

    private void ShowName(ObjectDataHolder data)
    {
        text.text = data.Name;
    }

    private void NullRecieved()
    {
        text.text = null;
    }
}
