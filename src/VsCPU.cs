using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LinkPop
{
    /// <summary>
    /// One player against the computer. The human plays board 1 as player one, whom the player
    /// select sets to the controller in use. The computer plays board 2 with player two's moves
    /// (cursor one column at a time, fire a connector, remove connectors), one move every
    /// cpuMoveTime seconds, so its links clear blocks and punish board 1 as player two's would.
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
        /// Finds the link on board 2 that takes the fewest moves. From each column it walks the
        /// connectors along the surface to the left or right, as fireConnector places them: on
        /// top of the column, stacked on a connector only beside a block, and up to the height of
        /// the next column so the chain stays joined. The first shot's block sets the colour, and
        /// the walk stops at the first shot that would link. Returns the columns to fire at, in
        /// order.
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

            for (int start = 0; start < 9; start++)
            {
                if (height[start] == 0 || height[start] >= 10)
                {
                    continue;
                }
                Color colour = grid2[start, height[start] - 1].colour;

                for (int step = -1; step <= 1; step += 2)
                {
                    List<int> shots = new List<int>();
                    List<Point> placed = new List<Point>();
                    bool linked = false;
                    int previous = -1;

                    for (int c = start; c >= 0 && c < 9 && !linked; c += step)
                    {
                        int top = height[c];
                        if (previous >= 0)
                        {
                            top = Math.Max(top, height[previous]);
                        }
                        if (c + step >= 0 && c + step < 9)
                        {
                            top = Math.Max(top, height[c + step]);
                        }
                        if (top > 9)
                        {
                            break;
                        }

                        for (int r = height[c]; r <= top && !linked; r++)
                        {
                            shots.Add(c);
                            placed.Add(new Point(c, r));
                            linked = makesLink(placed, colour);
                        }
                        previous = c;
                    }

                    if (linked)
                    {
                        int cost = Math.Abs(playerPosition2 - start) + Math.Abs(shots[shots.Count - 1] - start) + shots.Count;
                        if (cost < bestCost)
                        {
                            bestCost = cost;
                            best = shots;
                        }
                    }
                }
            }

            return best;
        }

        /// <summary>
        /// fireConnector's test for the last of the placed connectors (board 2 holds none yet):
        /// a lone connector counts each side as its own group, joined connectors each flood for
        /// blocks of the colour, and it links when there are two or more groups and not every one
        /// is shared with an equal-sized group.
        /// </summary>
        bool makesLink(List<Point> placed, Color colour)
        {
            Point added = placed[placed.Count - 1];

            // the connectors joined to the new one
            List<Point> siblings = new List<Point>();
            siblings.Add(added);
            for (int n = 0; n < siblings.Count; n++)
            {
                foreach (Point q in placed)
                {
                    if (!siblings.Contains(q) && Math.Abs(q.X - siblings[n].X) + Math.Abs(q.Y - siblings[n].Y) == 1)
                    {
                        siblings.Add(q);
                    }
                }
            }

            List<List<PuzzleBlock>> groups = new List<List<PuzzleBlock>>();
            if (siblings.Count == 1)
            {
                // below, left and right; above a new connector there is nothing
                Point[] sides = { new Point(added.X, added.Y - 1), new Point(added.X - 1, added.Y), new Point(added.X + 1, added.Y) };
                foreach (Point side in sides)
                {
                    List<PuzzleBlock> group = new List<PuzzleBlock>();
                    if (side.X >= 0 && side.X < 9 && side.Y >= 0 && grid2[side.X, side.Y] != null && grid2[side.X, side.Y].colour == colour)
                    {
                        group.Add(grid2[side.X, side.Y]);
                        findConnectedBlocksFrom(new Rectangle(side.X, side.Y, 0, 0), group, false, grid2, colour);
                    }
                    groups.Add(group);
                }
            }
            else
            {
                foreach (Point sibling in siblings)
                {
                    groups.Add(findConnectedBlocksFrom(new Rectangle(sibling.X, sibling.Y, 0, 0), new List<PuzzleBlock>(), false, grid2, colour));
                }
            }

            int found = 0;
            int shared = 0;
            for (int i = 0; i < groups.Count; i++)
            {
                if (groups[i].Count > 0)
                {
                    found++;
                }
                bool isShared = false;
                for (int k = 0; k < groups.Count && !isShared; k++)
                {
                    if (k != i && groups[k].Count == groups[i].Count)
                    {
                        foreach (PuzzleBlock block in groups[i])
                        {
                            if (groups[k].Contains(block))
                            {
                                isShared = true;
                                break;
                            }
                        }
                    }
                }
                if (isShared)
                {
                    shared++;
                }
            }
            return found > 1 && shared < found;
        }
    }
}
