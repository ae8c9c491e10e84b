/// <summary>
/// Lets any object take a whole-number amount of damage.
/// </summary>
public interface IDamagable
{
    void TakeDamage(int damage);
}
