/*
 * Contract for table cells that bind an arbitrary view model, size themselves for a width and
 * adapt to their position.
 */
using System;
using UIKit;

namespace SolmeTix.Presentation.Bindings
{
    public interface IBindableCell : IUnbindable
    {
        nfloat CalculateHeight(Object viewModel, nfloat width);
        void Update(ItemPositionEnum sectionPosition, ItemPositionEnum tablePosition);
        void BindItem(Object viewModel);
    }
}
