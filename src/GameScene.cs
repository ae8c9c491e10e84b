using UnityEngine;

public class GameScene : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Locks and hides the cursor once this scene starts; nothing here releases it.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }
}
