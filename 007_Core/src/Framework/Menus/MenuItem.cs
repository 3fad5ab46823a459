using System;
using System.Collections.Generic;
using Caliburn.Micro;

namespace Core.Framework.Menus
{
    /// <summary>
    /// A named menu entry. The text may carry a '_' access key ("_View"); Name is the text
    /// without it ("View"), which is how modules find a menu.
    /// </summary>
    public class MenuItem : MenuItemBase
    {
        private readonly Func<IEnumerable<IResult>> _execute;

        public MenuItem(string text)
        {
            Text = text;
        }

        public MenuItem(string text, Func<IEnumerable<IResult>> execute)
        {
            Text = text;
            _execute = execute;
        }

        public string Text { get; private set; }

        public override string Name
        {
            get { return Text.Replace("_", string.Empty); }
        }

        /// <summary>
        /// Runs the entry's results as a coroutine; an entry without an action does nothing.
        /// </summary>
        public void Execute()
        {
            if (_execute != null)
                Coroutine.BeginExecute(_execute().GetEnumerator());
        }
    }
}
