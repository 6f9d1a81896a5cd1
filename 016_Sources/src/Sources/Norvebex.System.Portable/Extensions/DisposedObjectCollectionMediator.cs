/*
 * Static relay that raises Added or Removed with a type name. DisposableObject reports through it
 * without knowing who listens. Both events pass null as sender.
 */
namespace System
{
    public static class DisposedObjectCollectionMediator
    {
        public static event EventHandler<ValueEventArgs<string>> Added;
        public static event EventHandler<ValueEventArgs<string>> Removed;

        public static void Add(string viewModel)
        {
            Added.InvokeSafe(null, new ValueEventArgs<string>(viewModel));
        }

        public static void Remove(string viewModel)
        {
            Removed.InvokeSafe(null, new ValueEventArgs<string>(viewModel));
        }
    }
}
