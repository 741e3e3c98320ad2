namespace Aldanex.Interface.Transitions
{
    /// <summary>
    /// A transition between screens. Every caller passes null and MintGame ignores it.
    /// </summary>
    public interface ITransition
    {
    }
}
