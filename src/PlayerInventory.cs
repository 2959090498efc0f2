/*
 * Keeps a player's points, item counts, and quiver and reload levels, writing every change to the
 * shown score and item into a PlayerInfoDisplay. Item counts live in an array indexed by ItemType
 * value, and the code treats values 1 to 4 as the four items, with None just below them. Each
 * count setter refreshes the display while that item is selected, and moves the selection on when
 * the count hits zero. SelectNextItemType and SelectPreviousItemType cycle through the items,
 * skipping empty ones and falling back to None.
 */
using System;

namespace ArrowInTheKnee
{
    class PlayerInventory
    {
        const int InitialPoints = 0;
        const int InitialQuiverLevel = 1;
        const int InitialReloadLevel = 1;
        const int NumItemTypes = 4;

        /// <summary>
        /// Must be non-null; the CurrentItemType and Points setters write to it.
        /// </summary>
        PlayerInfoDisplay _playerInfoDisplay;

        ItemType _currentItemType;
        public ItemType CurrentItemType
        {
            get { return _currentItemType; }
            set
            {
                _currentItemType = value;
                _playerInfoDisplay.CurrentItem = value;
                // Shows the newly selected item's count; None leaves the item string as it was.
                switch (_currentItemType)
                {
                    case ItemType.IceArrow:
                        _playerInfoDisplay.UpdateItemString(IceArrowCount);
                        break;
                    case ItemType.TarArrow:
                        _playerInfoDisplay.UpdateItemString(TarArrowCount);
                        break;
                    case ItemType.PowerPotion:
                        _playerInfoDisplay.UpdateItemString(PowerPotionCount);
                        break;
                    case ItemType.PatellaSmasher:
                        _playerInfoDisplay.UpdateItemString(PatellaSmasherCount);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// One slot per ItemType value from 0 to 4; slot 0 belongs to None.
        /// </summary>
        int[] _itemCount = new int[1 + NumItemTypes];

        public int IceArrowCount
        {
            get { return GetItemCount(ItemType.IceArrow); }
            set
            {
                SetItemCount(ItemType.IceArrow, value);

                if (ItemType.IceArrow == _currentItemType)
                {
                    _playerInfoDisplay.UpdateItemString(value);
                    // Emptying the selected item moves the selection to the next stocked item, or
                    // to None.
                    if (value == 0)
                    {
                        SelectNextItemType();
                    }
                }
            }
        }

        public int TarArrowCount
        {
            get { return GetItemCount(ItemType.TarArrow); }
            set
            {
                SetItemCount(ItemType.TarArrow, value);

                if (ItemType.TarArrow == _currentItemType)
                {
                    _playerInfoDisplay.UpdateItemString(value);
                    if (value == 0)
                    {
                        SelectNextItemType();
                    }
                }
            }
        }

        public int PowerPotionCount
        {
            get { return GetItemCount(ItemType.PowerPotion); }
            set
            {
                SetItemCount(ItemType.PowerPotion, value);

                if (ItemType.PowerPotion == _currentItemType)
                {
                    _playerInfoDisplay.UpdateItemString(value);
                    if (value == 0)
                    {
                        SelectNextItemType();
                    }
                }
            }
        }

        public int PatellaSmasherCount
        {
            get { return GetItemCount(ItemType.PatellaSmasher); }
            set
            {
                SetItemCount(ItemType.PatellaSmasher, value);

                if (ItemType.PatellaSmasher == _currentItemType)
                {
                    _playerInfoDisplay.UpdateItemString(value);
                    if (value == 0)
                    {
                        SelectNextItemType();
                    }
                }
            }
        }

        int _points;
        public int Points
        {
            get { return _points; }
            set { _points = value; _playerInfoDisplay.UpdateScoreString(_points); }
        }

        public int QuiverCapacity
        {
            // Five arrows per level; level 1 holds 5.
            get { return QuiverLevel * 5; }
        }

        public int QuiverLevel { get; set; }

        public int ReloadLevel { get; set; }

        public TimeSpan ReloadTime
        {
            get
            {
                // Each level cuts 250 ms from 2500; level 1 gives 2250 ms and level 10 gives zero.
                return TimeSpan.FromMilliseconds(2500f - ReloadLevel * 250f);
            }
        }

        public PlayerInventory(PlayerInfoDisplay pid)
        {
            _playerInfoDisplay = pid;

            // Set through the field, so the display's current item is not written; Points goes
            // through its setter so the score is shown.
            _currentItemType = ItemType.None;
            Points = InitialPoints;
            QuiverLevel = InitialQuiverLevel;
            ReloadLevel = InitialReloadLevel;
        }

        public void SelectNextItemType()
        {
            // Nothing to cycle from when no item is selected.
            if (ItemType.None == CurrentItemType)
            {
                return;
            }

            int tryCount = 0;
            
            // Each step passes through the setter and so updates the display. For example, from
            // TarArrow (2), with PowerPotion empty and PatellaSmasher at 3, it steps to 3, then 4,
            // and stops. At most four steps are taken, enough to return to the start.
            do
            {
                 CurrentItemType = CurrentItemType + 1;
                 ++tryCount;
                 // Wraps past PatellaSmasher (4) back to IceArrow (1).
                 if (CurrentItemType > (ItemType)NumItemTypes)
                 {
                     CurrentItemType = ItemType.IceArrow;
                 }
            }
            while ((GetItemCount(CurrentItemType) == 0) && (tryCount < NumItemTypes));

            // All four items are empty, so the selection clears.
            if (GetItemCount(CurrentItemType) == 0)
            {
                CurrentItemType = ItemType.None;
            }
        }

        public void SelectPreviousItemType()
        {
            if (ItemType.None == CurrentItemType)
            {
                return;
            }

            int tryCount = 0;

            do
            {
                CurrentItemType = CurrentItemType - 1;
                ++tryCount;
                // Wraps below IceArrow to PatellaSmasher, skipping None.
                if (CurrentItemType == ItemType.None)
                {
                    CurrentItemType = ItemType.PatellaSmasher;
                }
            }
            while ((GetItemCount(CurrentItemType) == 0) && (tryCount < NumItemTypes));

            if (GetItemCount(CurrentItemType) == 0)
            {
                CurrentItemType = ItemType.None;
            }
        }

        private int GetItemCount(ItemType type)
        {
            return _itemCount[(int)type];
        }

        private void SetItemCount(ItemType type, int count)
        {
            _itemCount[(int)type] = count;
        }
    }
}
