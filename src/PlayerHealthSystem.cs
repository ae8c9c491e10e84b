using UnityEngine;

public class PlayerHealthSystem : MonoBehaviour, IDamagable
{
    [SerializeField]
    private int maxHealth = 100;

    [SerializeField]
    private int currentHealth;

    // Start is called before the first frame update
    void Start()
    {
        currentHealth = maxHealth;

        RefreshHealth();
    }

    public void TakeDamage(int damage)
    {
        //dont want damage to go past 0
        if (currentHealth >= damage)
        {
            currentHealth -= damage;
            RefreshHealth();
        }
    }

    private void RefreshHealth()
    {
    }

    // Update is called once per frame
    void Update()
    {
        {
            RefreshHealth();
        }
    }
}
