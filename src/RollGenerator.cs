using System.Collections.Generic;

/// <summary>
/// The dice of the local game. In the tutorial every player's first turns are scripted: the human
/// (id 1) and the two robots (ids -1, -2) each land on a brown land, then the human lands on a $100
/// land after trading and building. tutorialDiceIndexes counts each player's finished turns.
/// </summary>
public static class RollGenerator
{
    public static Dictionary<int, int> tutorialDiceIndexes = new Dictionary<int, int>();
    public static System.Random random = new System.Random();

    static readonly Dictionary<int, int[][]> tutorialDice = new Dictionary<int, int[][]>()
    {
        { 1, new int[][] { new int[] { 2, 4 }, new int[] { 1, 4 } } },
        { -1, new int[][] { new int[] { 3, 4 }, new int[] { 2, 5 } } },
        { -2, new int[][] { new int[] { 4, 5 }, new int[] { 1, 3 } } }
    };

    public static void resetTutorial()
    {
        tutorialDiceIndexes = new Dictionary<int, int>();
    }

    public static int[] roll(int playerID, bool tutorialMode)
    {
        int turn;
        if (tutorialMode && tutorialDice.ContainsKey(playerID) && tutorialDiceIndexes.TryGetValue(playerID, out turn) && turn < tutorialDice[playerID].Length)
            return (int[])tutorialDice[playerID][turn].Clone();
        return new int[] { random.Next(1, 7), random.Next(1, 7) };
    }
}
