/*
 * Contract for a cell that measures its height for a view model at a width, binds that model and
 * updates for its position.
 */
using System;

namespace SolmeTix
{
    public interface IBindableCell : IUnbindable
    {
        nfloat CalculateHeight(object viewModel, nfloat width);
        void Update(ItemPositionEnum sectionPosition, ItemPositionEnum tablePosition);
        void BindItem(object viewModel); 
    }
}
