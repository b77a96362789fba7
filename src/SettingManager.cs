namespace LinkPop
{
    // the state of the storage selection that Game1 checks while starting up
    public class SettingManager
    {
        // the player cancelled the storage device selector
        public bool cancelledStorageSelect = false;
        // loading the settings before the menu failed
        public bool doPreLoadFailed = false;
        // set while a new selection on the start screen may still be cancelled
        public bool mightHaveCancelledDontAskUnlessThisIsFalse = false;

        public SettingManager(Game1 game)
        {
        }
    }
}
