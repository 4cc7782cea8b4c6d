using System;
using UIKit;

namespace SolmeTix
{
    /// <summary>
    /// Адаптер для ItemListFrame
    /// выводит ListFrame в одолбце стек <see cref="UIStackView"/>
    /// </summary>
    public interface IListFrameToStackViewAdapter
    {
        /// <summary>
        /// Создание элемента вью
        /// </summary>
        /// <param name="type">Тип элемента вью</param>
        /// <returns>элемент вью</returns>
        UIView CreateCellForType(String type);
    }
}
