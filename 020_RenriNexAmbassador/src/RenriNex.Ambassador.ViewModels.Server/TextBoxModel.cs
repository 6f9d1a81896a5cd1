/*
 * Keeps the server-side state of one text box: text, selection, focus and read-only flag, each
 * with its own change event. Text and selection set through the public setters also raise the
 * private event behind ITextBoxModel.StateChanged. The explicit ITextBoxModel members apply whole
 * states, focus moves and key presses without raising StateChanged.
 */
using RenriNex.ObjectAccess;
using RenriNex.Remoting.Server;
using System;
using System.Windows.Input;

namespace RenriNex.ViewModels
{
    public class TextBoxModel : ITextBoxModel
    {
        private string text = string.Empty;
        private TextSelection selection = new TextSelection(0, 0);

        public event EventHandler IsReadOnlyChanged;

        public event EventHandler TextChanged;

        public event EventHandler SelectionChanged;

        public event EventHandler IsFocusedChanged;

        public event EventHandler FocusRequested;

        public event EventHandler Enter;

        public event EventHandler Leave;

        public event EventHandler<TextBoxKeyEventArgs> KeyDown;

        private event EventHandler stateChanged;
        private bool isFocused = false;
        private bool isReadOnly;

        public bool IsReadOnly
        {
            get 
            { 
                return this.isReadOnly; 
            }
            set 
            {
                // IsReadOnlyChanged is raised on every set, even when the value is unchanged.
                this.isReadOnly = value;
                this.IsReadOnlyChanged.InvokeSafe(this); 
            }
        }

        public int MaxLength { get; set; }

        [Remote(Fetch = true)]
        public string Text
        {
            get 
            { 
                return this.text; 
            }
            set
            {
                // Null becomes empty, so this setter never stores null; events fire only on a real
                // change.
                if (value == null)
                {
                    value = string.Empty;
                }

                if (this.text != value)
                {
                    this.text = value;
                    this.TextChanged.InvokeSafe(this);
                    this.stateChanged.InvokeSafe(this);
                }
            }
        }

        public TextSelection Selection 
        { 
            get
            {
                return this.selection;
            }
            set
            {
                // Unlike Text, every assignment raises both events, even for an equal selection.
                this.selection = value; 
                this.SelectionChanged.InvokeSafe(this);
                this.stateChanged.InvokeSafe(this);
            }
        }

        public void Select(int start, int length)
        {
            this.Selection = new TextSelection(start, length);
        }

        public bool IsFocused
        {
            get 
            {
                return this.isFocused;    
            }
            set 
            {
                // Leave or Enter fires before IsFocusedChanged; setting the current value raises
                // nothing.
                if (this.isFocused != value)
                {
                    this.isFocused = value;
                    if (!this.isFocused)
                    {
                        this.Leave.InvokeSafe(this);
                    }
                    else
                    {
                        this.Enter.InvokeSafe(this);
                    }
                    this.IsFocusedChanged.InvokeSafe(this);
                }
            }
        }

        public void Focus()
        {
            // FocusRequested comes first, then the IsFocused setter raises Enter and
            // IsFocusedChanged. When already focused, nothing is raised.
            if (!this.isFocused)
            {
                this.FocusRequested.InvokeSafe(this);
                this.IsFocused = true;
            }
        }

        //ITextBoxModel
        event EventHandler ITextBoxModel.StateChanged
        {
            add { this.stateChanged += value; }
            remove { this.stateChanged -= value; }
        }

        //ITextBoxModel
        TextBoxModelState ITextBoxModel.State
        {
            get
            {
                return new TextBoxModelState(this.text, this.selection);
            }
            set
            {
                // Text and selection are applied together and both events are raised
                // unconditionally. StateChanged is not raised, and null text is not turned into
                // empty here.
                this.text = value.Text;
                this.selection = value.Selection;
                this.TextChanged.InvokeSafe(this);
                this.SelectionChanged.InvokeSafe(this);
            }
        }

        //ITextBoxModel
        void ITextBoxModel.PerformEnter()
        {
            // Has the same effect as setting IsFocused to true, but writes the field directly.
            if (!this.isFocused)
            {
                this.isFocused = true;
                this.Enter.InvokeSafe(this);
                this.IsFocusedChanged.InvokeSafe(this);
            }
        }

        //ITextBoxModel
        void ITextBoxModel.PerformLeave()
        {
            // Mirrors PerformEnter for losing focus, raising Leave before IsFocusedChanged.
            if (this.isFocused)
            {
                this.isFocused = false;
                this.Leave.InvokeSafe(this);
                this.IsFocusedChanged.InvokeSafe(this);
            }
        }

        //ITextBoxModel
        void ITextBoxModel.PerformKeyDown(int key, int modifierKeys, int systemKey)
        {
            // The integers are cast straight to the WPF Key and ModifierKeys enums, and the third
            // value becomes the system key.
            TextBoxKeyEventArgs textBoxKeyEventArgs = new TextBoxKeyEventArgs((Key)key, (ModifierKeys)modifierKeys, (Key)systemKey);
            this.KeyDown?.Invoke(this, textBoxKeyEventArgs);
        }
    }
}
