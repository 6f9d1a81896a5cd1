/*
 * Backs a view model's properties, keyed by property name. It keeps four kinds: plain values
 * stored only while they differ from the caller's default, commands created once, constants built
 * lazily and optionally delayed through the owning view model, and calculations re-evaluated on
 * every read and re-announced when watched model paths change. Every change it knows of is raised
 * as PropertyChanged, and ActualChildren exposes the view models it holds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using RenriNex.ObjectAccess;

namespace RenriNex.ViewModels
{
    public class ViewPropertyStore
    {
        public ViewPropertyStore(ViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        /// <summary>
        /// Detaches only the path handlers registered by GetCalculation; stored values, constants
        /// and their view models are left as they are.
        /// </summary>
        public void Dispose()
        {
            foreach (IDisposable handler in this.handlerInstances)
            {
                handler.Dispose();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ViewModel ViewModel => this.viewModel;

        public bool IsManagedProperty(string propertyName)
        {
            // Covers stored values, calculations and constants still pending a delayed build;
            // built constants and commands are not checked.
            return this.dictProperties.ContainsKey(propertyName) || this.dictCalculations.ContainsKey(propertyName) || this.dictConstDelayed.ContainsKey(propertyName);
        }

        public virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            this.PropertyChanged?.Invoke(this, e);
        }

        public object Get(string propertyName, object defaultValue)
        {
            if (this.dictProperties.ContainsKey(propertyName))
            {
                return this.dictProperties[propertyName];
            }
            return defaultValue;
        }

        public void Set(string propertyName, object value, object defaultValue, Action<object> actionChanging, Action<object> actionChanged)
        {
            // Setting a value equal to the current one does nothing. Example with default 0:
            // setting 5 adds the entry and setting 0 later removes it, so Get again falls back to
            // 0. actionChanging sees the old value and actionChanged the new one, both before
            // PropertyChanged.
            if (!object.Equals(this.Get(propertyName, defaultValue), value))
            {
                actionChanging(this.Get(propertyName, defaultValue));
                if (!this.dictProperties.ContainsKey(propertyName))
                {
                    this.dictProperties.Add(propertyName, value);
                }
                else if (!object.Equals(defaultValue, value))
                {
                    this.dictProperties[propertyName] = value;
                }
                else
                {
                    this.dictProperties.Remove(propertyName);
                }
                actionChanged(this.Get(propertyName, defaultValue));
                this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            }
        }

        public ICommand GetCommand(string propertyName, Action action)
        {
            // A new RelayCommand is built on each call, but only the first command registered
            // under a name is kept and returned.
            return this.GetCommand(propertyName, new RelayCommand((param) => action()));
        }

        public ICommand GetCommand(string propertyName, Action<object> action)
        {
            return this.GetCommand(propertyName, new RelayCommand((param) => action(param)));
        }

        public ICommand GetCommand(string propertyName, ICommand command)
        {
            if (!this.dictCommands.ContainsKey(propertyName))
            {
                this.dictCommands.Add(propertyName, command);
            }
            return this.dictCommands[propertyName];
        }

        public object GetConst(string propertyName, Func<object> lazyConst, Action<object> actionInit = null, bool delayed = false)
        {
            if (!this.dictConsts.ContainsKey(propertyName))
            {
                // While a delayed build is pending, reads return null rather than starting a
                // second build.
                if (this.dictConstDelayed.ContainsKey(propertyName))
                {
                    return null;
                }

                // A delayed build returns null now. When the owning view model runs it, the value
                // is stored, the pending mark is removed and PropertyChanged tells bindings to
                // read again.
                if (delayed)
                {
                    this.dictConstDelayed.Add(propertyName, true);
                    this.viewModel.Delay(() =>
                    {
                        var value = lazyConst();
                        if (actionInit != null && value != null)
                        {
                            actionInit(value);
                        }
                        this.dictConsts.Add(propertyName, value);
                        this.dictConstDelayed.Remove(propertyName);
                        this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
                    });
                    return null;
                }
                else
                {
                    // Null results are stored too, so lazyConst runs at most once per name;
                    // actionInit is skipped for null.
                    var value = lazyConst();
                    if (actionInit != null && value != null)
                    {
                        actionInit(value);
                    }
                    this.dictConsts.Add(propertyName, value);
                }
            }
            return this.dictConsts[propertyName];

        }

        /// <summary>
        /// The calculation runs on every read without caching. Only the first calculation and paths
        /// given for a name are registered, and each path change raises PropertyChanged for the
        /// view-model property.
        /// </summary>
        public object GetCalculation(string propertyName, object model, IEnumerable<string> paths, Func<object> calculation)
        {
            // PropertyValue ist immer aktuell
            if (!this.dictCalculations.ContainsKey(propertyName))
            {
                this.dictCalculations.Add(propertyName, calculation);

                foreach (var memberPath in paths)
                {
                    var handlerInstance = model.AddPathChangedEventHandler(memberPath, (sender, e) =>
                    {
                        this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
                    });
                    this.handlerInstances.Add(handlerInstance);
                }
            }
            return this.dictCalculations[propertyName]();
        }

        public object GetDefault(string propertyNameViewModel, object model, string propertyName, 
            ViewModelAccess access = ViewModelAccess.ReadWriteExec, Action<object> actionInit = null, bool delayed = false)
        {
            // A calculation from the factory wins. Otherwise the constant path asks the factory
            // for a control and, if it gets none, creates a view model for the property's current
            // value.
            var calculation = this.ViewModel.Factory.CreateCalculationPropertyViewModel(this.ViewModel, model, propertyName, access);
            if (calculation != null)
            {
                return this.GetCalculation(propertyNameViewModel, model, new string[] { propertyName }, () =>
                {
                    return calculation(model.GetPropertyValue(propertyName));
                });
            }
            // Sonderfall, ist ein Model, kein Calculation, Factory kann kein assoziatedModel liefern
            return this.GetConst(propertyNameViewModel, () =>
            {
                object viewModel = this.ViewModel.Factory.CreateConstPropertyViewModel(this.ViewModel, model, propertyName, access);
                if (viewModel != null)
                {
                    return viewModel;
                }

                return this.ViewModel.Create(model.GetPropertyValue(propertyName));

            }, actionInit != null ? (viewModel) => actionInit(viewModel) : (Action<object>)null, delayed);
        }

        /// <summary>
        /// Lazy: yields constants first, then plain values. Commands, calculation results and
        /// still-pending delayed constants are not included.
        /// </summary>
        internal IEnumerable<ViewModelBase> ActualChildren
        {
            get
            {
                foreach (var key in this.dictConsts.Keys)
                {
                    if (this.dictConsts[key] is ViewModelBase)
                    {
                        yield return (ViewModelBase)this.dictConsts[key];
                    }
                }
                foreach (var key in this.dictProperties.Keys)
                {
                    if (this.dictProperties[key] is ViewModelBase)
                    {
                        yield return (ViewModelBase)this.dictProperties[key];
                    }
                }
            }
        }

        private readonly ViewModel viewModel;
        private readonly Dictionary<string, object> dictProperties = new Dictionary<string, object>();
        private readonly Dictionary<string, ICommand> dictCommands = new Dictionary<string, ICommand>();
        private readonly Dictionary<string, object> dictConsts = new Dictionary<string, object>();
        private readonly Dictionary<string, bool> dictConstDelayed = new Dictionary<string, bool>();
        private readonly Dictionary<string, Func<object>> dictCalculations = new Dictionary<string, Func<object>>();
        private readonly List<IDisposable> handlerInstances = new List<IDisposable>();
    }
}
