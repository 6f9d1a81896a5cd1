namespace RenriNex.Remoting.Server
{
    public interface IUserService
    {
        string DisplayName { get; }
        bool CanChangePassword { get; }

        void ChangePassword(string newPassword);
        bool IsValid(string password);
    }
}
