namespace Engine.Datastore
{
    /// <summary>A further place the user is saved to, after User.json (UserManager.Save).</summary>
    public interface IPersistence
    {
        void Save(User user);
    }
}
