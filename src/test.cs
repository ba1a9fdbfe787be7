using UnityEngine;

// The game scene's script: runs the board and counts the balls that go through the basket.
public class test : MonoBehaviour
{
    public Board board;
    public int score = 0;

    private int mode = 0;
    private ball lastBall = null;

    void Start()
    {
        mode = PlayerPrefs.GetInt("mode", 0);
        runBoard();
    }

    public void onBoardMoveFinished()
    {
        runBoard();
    }

    void runBoard()
    {
        Debug.Log("call test.runBoard mode: " + mode);
        board.run(mode);
    }

    /// <summary>
    /// Sensor 1 is above sensor 2: a ball that leaves sensor 1 and then sensor 2 has gone through the
    /// basket and scores.
    /// </summary>
    public void onDatchikFire(int d_num, ball b)
    {
        Debug.Log("call test.onDatchikFire: " + d_num);
        if (d_num == 1)
        {
            lastBall = b;
        }
        else if (d_num == 2 && lastBall != null && b == lastBall)
        {
            lastBall = null;
            score++;
            Debug.Log("score: " + score);
        }
    }
}
