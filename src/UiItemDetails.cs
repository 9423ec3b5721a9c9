using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SimTargetExecutor
{
    /// <summary>
    /// One UI item that the core announced, shown as a page or a button. Every item is kept in one
    /// list until Remove(), so it can be found again from its event id.
    /// </summary>
    class UiItemDetails
    {
        private static List<UiItemDetails> _items = new List<UiItemDetails>();

        private simUiItemData _data;

        protected UiItemDetails(simUiItemData inData)
        {
            _data = inData;
            _items.Add(this);
        }

        #region 属性

        public string Name
        {
            get
            {
                return _data.name;
            }
        }

        /// <summary>
        /// The event id that the core announced the item with.
        /// </summary>
        public uint ItemEventId
        {
            get
            {
                return _data.eventId;
            }
        }

        public uint GroupId
        {
            get
            {
                return _data.groupId;
            }
        }

        public uint SubGroupId
        {
            get
            {
                return _data.subGroupId;
            }
        }

        public uint State
        {
            get
            {
                return _data.state;
            }
            set
            {
                _data.state = value;
            }
        }

        public bool IsSettings
        {
            get
            {
                return _data.groupId == (uint)GROUP_ID.CLSID_SettingsGroupId;
            }
        }

        #endregion

        #region 查找

        /// <summary>
        /// The first item of type T that match accepts, or null.
        /// </summary>
        protected static T Find<T>(Predicate<T> match) where T : UiItemDetails
        {
            foreach (UiItemDetails item in _items)
            {
                T found = item as T;
                if (found != null && match(found))
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The first item of type T that the core announced with eventId, or null.
        /// </summary>
        protected static T FromEventId<T>(uint eventId) where T : UiItemDetails
        {
            return Find<T>(item => item.ItemEventId == eventId);
        }

        public static UiItemDetails FromEventId(uint eventId)
        {
            return FromEventId<UiItemDetails>(eventId);
        }

        public static bool IsSettingsPage(TabPage page)
        {
            return IsSettingsPage(UiItemDetailsPage.FromTabPage(page));
        }

        public static bool IsSettingsPage(UiItemDetails item)
        {
            return item != null && item.IsSettings;
        }

        #endregion

        /// <summary>
        /// Forgets the item: it is found no more.
        /// </summary>
        public void Remove()
        {
            _items.Remove(this);
        }
    }
}
