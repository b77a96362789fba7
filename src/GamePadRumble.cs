using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace LinkPop
{
    // shakes one pad for a set time
    public class GamePadRumble
    {
        PlayerIndex controller;
        // seconds of shaking left
        float timeLeft = 0;

        public GamePadRumble(PlayerIndex controller)
        {
            this.controller = controller;
        }

        // starts the motors and restarts the timer, so calling it again only extends the shake
        public void ShakePad(float seconds, float leftMotor, float rightMotor)
        {
            GamePad.SetVibration(controller, leftMotor, rightMotor);
            timeLeft = seconds;
        }

        // counts the shake down and stops the motors when it runs out
        public void Update(ref float elapsed)
        {
            if (timeLeft > 0)
            {
                timeLeft -= elapsed;
                if (timeLeft <= 0)
                {
                    timeLeft = 0;
                    GamePad.SetVibration(controller, 0, 0);
                }
            }
        }

        public PlayerIndex getCurrentController()
        {
            return controller;
        }
    }
}
