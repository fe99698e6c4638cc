namespace FactoryModel.Model
{
    /// <summary>
    /// What the view models last saw the player do.
    /// </summary>
    public enum CustomMediaElementState
    {
        Pause,
        Stop,
        Playing
    }
}
