/// <summary>
/// Told when the player starts and stops looking at it.
/// </summary>
public interface IObserving
{
    void PlayerIsLooking();
    void PlayerIsNotLooking();
}
