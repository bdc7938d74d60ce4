namespace _PROJECT.Multiplayer.NewXRPlayerTest
{
    /// <summary>
    /// Something an arrow can strike; ArrowCaster calls Hit on it where the arrow stops.
    /// </summary>
    public interface IArrowHittable
    {
        void Hit(Arrow arrow);
    }
}
