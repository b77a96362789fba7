/*
 * Plain data class for the saved player settings: the tutorial flag, unlocked level counts for
 * each mode, and the audio and background toggles, all exposed through public properties for XML
 * serialization.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace LinkPop
{
    // settings class that is serialized to xml when the game requests
    [Serializable]
    public class Setting
    {
        // variables within the save setting file that we need to be persistant
        private bool hasPlayedTutorial = false;

        /// <summary>
        /// Each mode starts with one level unlocked, and the setters enforce no range.
        /// </summary>
        private int unlockedLevels = 1;
        private int unlockedLineLevels = 1;
        private int unlockedBombLevels = 1;
        private int unlockedDiceLevels = 1;

        private bool musicEnabled = true;
        private bool displayBackground = true;


        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild the object on load.
        /// </summary>
        public Setting() { }
        /// <summary>
        /// Only the general unlock count is set here; the line, bomb and dice counts stay at 1.
        /// </summary>
        public Setting(int unlocked)
        {
            unlockedLevels = unlocked;
        }

        public int NoOfUnlockedLevels
        {
            get { return unlockedLevels; }
            set { unlockedLevels = value; }
        }

        public int NoOfUnlockedBombLevels
        {
            get { return unlockedBombLevels; }
            set { unlockedBombLevels = value; }
        }

        public int NoOfUnlockedLineLevels
        {
            get { return unlockedLineLevels; }
            set { unlockedLineLevels = value; }
        }

        public int NoOfUnlockedDiceLevels
        {
            get { return unlockedDiceLevels; }
            set { unlockedDiceLevels = value; }
        }

        /// <summary>
        /// XmlSerializer writes public properties, so saved element names follow these property
        /// names, such as audioEnabled, not the private field names.
        /// </summary>
        public bool audioEnabled
        {
            get { return musicEnabled; }
            set { musicEnabled = value; }
        }

        public bool backgroundEnabled
        {
            get { return displayBackground; }
            set { displayBackground = value; }
        }

        public bool playedTutorial
        {
            get { return hasPlayedTutorial; }
            set { hasPlayedTutorial = value; }
        }

    }

}
