// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Collections.ObjectModel;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Shared
{
    /// <summary>
    /// The effects applied, in order, to what a grid model presented; adding or removing one raises Changed.
    /// </summary>
    public class PresentEffectCollection : Collection<ICellPresentEffect>
    {
        public event EventHandler Changed;

        public void Apply(ICellPresenter cellPresenter)
        {
            foreach (ICellPresentEffect effect in this)
            {
                effect.Apply(cellPresenter);
            }
        }

        protected override void InsertItem(int index, ICellPresentEffect item)
        {
            base.InsertItem(index, item);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
