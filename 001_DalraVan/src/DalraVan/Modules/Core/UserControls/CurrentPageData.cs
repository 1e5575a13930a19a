/*
 * Holds two bindable values: an item width that starts at 200 and a date that starts at its
 * default. Each one is assigned through the base class's Set helper.
 */
using HandyControl.Tools;
using System;

namespace DalraVan.Modules.Core.UserControls
{
    public class CurrentPageData : BindablePropertyBase
    {
        public float itemWidth { get => _itemWidth; set => Set(ref _itemWidth, value); }
        public DateTime persionCurrent { get => _persionCurrent; set => Set(ref _persionCurrent, value); }

        protected float _itemWidth = 200;
        protected DateTime _persionCurrent = default;
    }
}
