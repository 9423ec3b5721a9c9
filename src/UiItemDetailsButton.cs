namespace SimTargetExecutor
{
    /// <summary>
    /// An item's button: its name fires the item's event in the core (PluginForm.FloatWindow).
    /// </summary>
    class UiItemDetailsButton : UiItemDetails
    {
        public UiItemDetailsButton(simUiItemData inData)
            : base(inData)
        {
        }

        public uint EventId
        {
            get
            {
                return ItemEventId;
            }
        }

        public static new UiItemDetailsButton FromEventId(uint eventId)
        {
            return FromEventId<UiItemDetailsButton>(eventId);
        }
    }
}
