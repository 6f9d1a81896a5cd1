/*
 * Settings for one view model; Access starts at ReadWriteExec until set otherwise.
 */
namespace RenriNex.ViewModels
{
    public class ViewModelProperties
    {
        public ViewModelProperties()
        {
            this.Access = ViewModelAccess.ReadWriteExec;
        }

        public ViewModelAccess Access { get; set; }
    }
}
