/*
 * Feeds a UIPickerView from string lists, one list per component and one string per row, and
 * records the last valid selection. Every callback range-checks both indices and falls back to
 * zero rows, an empty title or an unchanged selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using UIKit;

namespace SolmeTix.Presentation
{
    public class DefaultPickerModel : UIPickerViewModel
    {
        private List<List<string>> _content;

        /// <summary>
        /// Null until a valid row is first selected; SelectedItemIndex starts at 0 and holds only
        /// the row, not which component it came from.
        /// </summary>
        public string SelectedItem { get; private set; }

        public int SelectedItemIndex { get; private set; }

        public DefaultPickerModel(params List<string>[] content)
        {
            _content = content.ToList();
        }

        public override void Selected(UIPickerView pickerView, nint row, nint component)
        {
            var componentIndex = (int)component;

            // Example: with lists [a, b] and [x], row 1 of component 0 sets b and 1, while row 1
            // of component 1 is out of range and leaves both unchanged.
            if (componentIndex >= 0 && componentIndex < _content.Count)
            {
                var rowsInComponent = _content.ElementAt(componentIndex);
                var rowIndex = (int)row;

                if (rowIndex >= 0 && rowIndex < rowsInComponent.Count)
                {
                    SelectedItem = rowsInComponent[rowIndex];
                    SelectedItemIndex = rowIndex;
                }
            }
        }

        public override nint GetComponentCount(UIPickerView pickerView)
        {
            return _content.Count;
        }

        public override nint GetRowsInComponent(UIPickerView pickerView, nint component)
        {
            var componentIndex = (int)component;

            if (componentIndex >= 0 && componentIndex < _content.Count)
                return _content.ElementAt(componentIndex).Count;

            return 0;
        }

        public override string GetTitle(UIPickerView pickerView, nint row, nint component)
        {
            var componentIndex = (int)component;

            if (componentIndex >= 0 && componentIndex < _content.Count)
            {
                var rowsInComponent = _content.ElementAt(componentIndex);
                var rowIndex = (int)row;

                if (rowIndex >= 0 && rowIndex < rowsInComponent.Count)
                    return rowsInComponent.ElementAt(rowIndex);
            }

            return string.Empty;
        }
    }
}
