using UnityEngine;

public class PlayerHealthSystem : MonoBehaviour, IDamagable
{
    [SerializeField]
    private int maxHealth = 100;

    [SerializeField]
    private int currentHealth;

    [SerializeField]
    private PlayerHealthBar healthBar;

    // Start is called before the first frame update
    void Start()
    {
        currentHealth = maxHealth;

        RefreshHealth();
    }

    public void TakeDamage(int damage)
    {
        //dont want damage to go past 0
        currentHealth = currentHealth >= damage ? currentHealth - damage : 0;
        RefreshHealth();
    }

    private void RefreshHealth()
    {
        healthBar.Refresh((float)currentHealth / maxHealth);
    }

    // Update is called once per frame
    void Update()
    {
        RefreshHealth();
    }
}
