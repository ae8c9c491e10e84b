/*
 * Fills a UI Image by the amount passed to Refresh and logs each value it receives.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerHealthBar : MonoBehaviour
{
    [SerializeField] private Image image;

    private void Start()
    {
        // Replaces the Inspector reference with the Image on this same GameObject.
        image = GetComponent<Image>();
    }

    public void Refresh(float amount)
    {
        image.fillAmount = amount;
        Debug.Log(amount);
    }
}
