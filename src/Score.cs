using System;

namespace LinkPop
{
    // one entry of a high score table, saved with the tables by XmlSerializer
    public class Score
    {
        public int score;
        public DateTime time;
        public string tag;

        // needed by XmlSerializer
        public Score()
        {
        }

        public Score(int score, DateTime time, string tag)
        {
            this.score = score;
            this.time = time;
            this.tag = tag;
        }
    }
}
