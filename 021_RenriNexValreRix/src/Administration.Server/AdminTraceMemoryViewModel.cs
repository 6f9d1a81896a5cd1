/*
 * Shows managed memory use and the disposed-object list from the admin server's memory state. Both
 * values are filled at construction and refreshed by two commands, one of which first forces
 * repeated full garbage collections.
 */
using System;
using System.Linq;
using System.Windows.Input;
using RenriNex.Ambassador.Platform;
using RenriNex.ValreRix.Platform;
using RenriNex.Schema;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Administration;

[Workflow()]
public class AdminTraceMemoryViewModel : ViewViewModel
{
    private readonly DisposedObjectCollectionProvider? memoryState;

    public AdminTraceMemoryViewModel(ViewModel owner) : base(owner)
    {
        this.memoryState = Resolve<IAdminServerState>()!.MemoryState;
        UpdateMemory();
        UpdateDisposedObjects();
    }

    #region Live ViewModel
    public string Memory
    {
        get => Store.Get(() => Memory);
        set => Store.Set(() => Memory, value);
    }

    public string[] DisposedObjects
    {
        get => Store.Get(() => DisposedObjects);
        set => Store.Set(() => DisposedObjects, value);
    }

    public ICommand? CommandGC => Store.GetCommand(() => CommandGC, delegate()
    {
        // Ten forced full collections, each followed by waiting for finalizers, let objects
        // released by finalizers be reclaimed in a later pass before memory is measured.
        for (int i = 0; i < 10; i++)
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            GC.WaitForPendingFinalizers();
        }
        UpdateMemory();
        UpdateDisposedObjects();
    });

    public ICommand? CommandUpdateDisposedObjects => Store.GetCommand(() => CommandUpdateDisposedObjects, delegate()
    {
        UpdateMemory();
        UpdateDisposedObjects();
    });

    private void UpdateMemory()
    {
        // Integer division truncates, so for example 5,767,168 bytes shows as "5 MB".
        Memory = string.Format("{0} MB", GC.GetTotalMemory(false) / 1024 / 1024);
    }

    private void UpdateDisposedObjects()
    {
        // When no memory state is available, the list shows a single placeholder message instead.
        if (memoryState != null)
            DisposedObjects = memoryState.DisposedObjects.ToArray();
        else
            DisposedObjects = new[] { "TraceMemory not enabled" };
    }
    #endregion

}
