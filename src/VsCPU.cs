using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LinkPop
{
    /// <summary>
    /// One player against the computer. The human plays board 1 with the controller in use. The
    /// computer plays board 2 with player two's moves (cursor one column at a time, fire a
    /// connector, remove connectors), one move every cpuMoveTime seconds, so its links clear
    /// blocks and punish board 1 as player two's would.
    /// </summary>
    public class VsCPU : TwoPlayer
    {
        /// <summary>
        /// Seconds between the computer's moves, about a player's pace.
        /// </summary>
        const float cpuMoveTime = 0.4f;
        float cpuTimer = 0;

        /// <summary>
        /// Columns still to fire at, in order, for the link being made.
        /// </summary>
        List<int> plan = new List<int>();

        public VsCPU(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override Game1.Mode Update(GameTime gameTime)
        {
            // TwoPlayer reports Two_Player to stay in play, which is mapped to Vs_CPU.
            Game1.Mode mode = base.Update(gameTime);

            if (mode == Game1.Mode.Two_Player)
            {
                return Game1.Mode.Vs_CPU;
            }

            return mode;
        }

        // board 1 is played with the controller in use, not player one's pad
        internal override void updateKeyboard(GameTime elapsed)
        {
            updateKeyboard(elapsed, Game1.Mode.Vs_CPU);
        }

        internal override void Draw(SpriteBatch sBatch, GameTime gameTime, float aspectRatio)
        {
            base.Draw(sBatch, gameTime, aspectRatio);

            // Game1 calls only Draw for this mode, so the pause menu, game over and the winner are
            // drawn here too.
            Draw2(sBatch, gameTime, aspectRatio);
        }

        /// <summary>
        /// The computer's input. It never reads the keyboard or a pad, and it acts only when
        /// player two's moves would be allowed.
        /// </summary>
        internal override void updateKeyboard2(GameTime elapsed)
        {
            if (isGameOver || isLevelComplete || isLevelStart)
            {
                return;
            }

            // A link is clearing: the board is about to change, and the drop removes the
            // connectors.
            if (waitingToDrop)
            {
                plan.Clear();
                return;
            }

            cpuTimer += (float)elapsed.ElapsedGameTime.TotalSeconds;
            if (cpuTimer < cpuMoveTime)
            {
                return;
            }
            cpuTimer = 0;

            if (plan.Count == 0)
            {
                // Connectors left by a plan that made no link are removed before the next one.
                if (currentConnectorColour2 != null)
                {
                    currentConnectorColour2 = removeAllConnectors(grid2, currentConnectorColour2);
                    return;
                }

                plan = findLink();
                if (plan.Count == 0)
                {
                    return;
                }
            }

            if (playerPosition2 < plan[0])
            {
                playerPosition2++;
            }
            else if (playerPosition2 > plan[0])
            {
                playerPosition2--;
            }
            else
            {
                currentConnectorColour2 = fireConnector(elapsed, grid2, playerPosition2, currentConnectorColour2);
                plan.RemoveAt(0);
            }
        }

        /// <summary>
        /// Finds the link on board 2 that takes the fewest moves, by fireConnector's rules: a
        /// connector lands on top of its column and takes the colour of that block, stacks on
        /// another connector only beside a block, and links when the connectors touch two
        /// separate groups of that colour. It tries connectors stacked in one column against the
        /// blocks beside it (one shot when the first touches the other group), and a row of
        /// connectors across columns of equal height. Returns the columns to fire at, in order.
        /// </summary>
        List<int> findLink()
        {
            int[] height = new int[9];
            for (int i = 0; i < 9; i++)
            {
                while (height[i] < 10 && grid2[i, height[i]] != null)
                {
                    height[i]++;
                }
            }

            List<int> best = new List<int>();
            int bestCost = int.MaxValue;

            for (int c = 0; c < 9; c++)
            {
                int h = height[c];
                if (h == 0 || h >= 10)
                {
                    continue;
                }
                Color colour = grid2[c, h - 1].colour;
                List<PuzzleBlock> group = findConnectedBlocksFrom(new Rectangle(c, h - 1, 0, 0), new List<PuzzleBlock>(), true, grid2, null);

                // Connectors stacked in column c, from row h up to row r.
                for (int r = h; r < 10; r++)
                {
                    bool besideBlock = false;
                    bool linked = false;
                    for (int s = c - 1; s <= c + 1; s += 2)
                    {
                        if (s >= 0 && s < 9 && height[s] > r)
                        {
                            besideBlock = true;
                            if (grid2[s, r].colour == colour && !group.Contains(grid2[s, r]))
                            {
                                linked = true;
                            }
                        }
                    }
                    if (linked)
                    {
                        int cost = Math.Abs(playerPosition2 - c) + (r - h + 1);
                        if (cost < bestCost)
                        {
                            bestCost = cost;
                            best = new List<int>();
                            for (int n = h; n <= r; n++)
                            {
                                best.Add(c);
                            }
                        }
                        break;
                    }
                    if (!besideBlock)
                    {
                        break;
                    }
                }

                // A row of connectors along row h, from column c to column e.
                for (int e = c + 1; e < 9 && height[e] == h; e++)
                {
                    if (grid2[e, h - 1].colour == colour && !group.Contains(grid2[e, h - 1]))
                    {
                        int toStart = Math.Min(Math.Abs(playerPosition2 - c), Math.Abs(playerPosition2 - e));
                        int cost = toStart + (e - c) + (e - c + 1);
                        if (cost < bestCost)
                        {
                            bestCost = cost;
                            best = new List<int>();
                            for (int n = c; n <= e; n++)
                            {
                                best.Add(n);
                            }
                            // start from the nearer end
                            if (Math.Abs(playerPosition2 - e) < Math.Abs(playerPosition2 - c))
                            {
                                best.Reverse();
                            }
                        }
                        break;
                    }
                }
            }

            return best;
        }
    }
}
