namespace Welririx.Core.AccessControl
{
    /// <summary>
    /// The user a session runs for, handed to every component it creates.
    /// </summary>
    public interface IAccessUser
    {
    }
}
