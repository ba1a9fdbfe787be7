/*
 * Moves a board along one of three scripted paths with DOTween and reports the end of each run to
 * the test script. run builds a fresh sequence, sets isMoving and appends the chosen path. When
 * the sequence completes, it clears isMoving and calls tst.onBoardMoveFinished. resetPosition
 * kills the running sequence and snaps the board back to the position recorded in Start. Every
 * path uses relative linear moves that sum to zero, so a finished run ends where it began.
 */
using UnityEngine;
using DG.Tweening;

public class Board : MonoBehaviour
{
    public test tst;

    public bool isMoving = false;
    private Vector3 spos = new Vector3(0, 0, 0);
    private Sequence seq;

    void Start()
    {
        // Recorded once as the home position that resetPosition returns to.
        spos = transform.position;
    }

    private void onBoardMoveFinish()
    {
        Debug.Log("call Board.onBoardMoveFinish");
        tst.onBoardMoveFinished();
    }

    public void resetPosition()
    {
        Debug.Log("call Board.resetPosition");
        // Killing without completing skips the OnComplete callback, so onBoardMoveFinished is not
        // called for an interrupted run.
        seq.Kill();
        // A zero-duration tween snaps the board straight to its home position.
        transform.DOMove(spos, 0);
        isMoving = false;
    }

    public void run(int moveN)
    {
        Debug.Log("call Board.run");
        // The completion callback is attached before any moves are appended. A moveN other than 1,
        // 2 or 3 appends nothing.
        seq = DOTween.Sequence().OnComplete(
                () =>
                {
                    isMoving = false;
                    onBoardMoveFinish();
                }
            );
        isMoving = true;
        switch (moveN)
        {
            case 1:
                move1(seq);
                break;
            case 2:
                move2(seq);
                break;
            case 3:
                move3(seq);
                break;
        }
    }

    /// <summary>
    /// Traces a rectangle 4 units wide and 1.5 tall around the start: up 0.5, right 2, down 1.5,
    /// left 4, up 1.5, right 2, down 0.5. The run takes 36 s, at 0.25 units/s vertically and 0.4
    /// units/s horizontally.
    /// </summary>
    public void move1(Sequence seq)
    {
        Debug.Log("call Board.move1");
        seq.Append(transform.DOLocalMoveY(0.5f, 2).SetRelative().SetEase(Ease.Linear));
        seq.Append(transform.DOLocalMoveX(2f, 5).SetRelative().SetEase(Ease.Linear));
        seq.Append(transform.DOLocalMoveY(-1.5f, 6).SetRelative().SetEase(Ease.Linear));
        seq.Append(transform.DOLocalMoveX(-4f, 10).SetRelative().SetEase(Ease.Linear));
        seq.Append(transform.DOLocalMoveY(1.5f, 6).SetRelative().SetEase(Ease.Linear));
        seq.Append(transform.DOLocalMoveX(2f, 5).SetRelative().SetEase(Ease.Linear));
        seq.Append(transform.DOLocalMoveY(-0.5f, 2).SetRelative().SetEase(Ease.Linear));
    }

    public void move2(Sequence seq)
    {
        Debug.Log("call Board.move2");
        // Swings left 1, right 2, then left 1 over 6 + 12 + 6 = 24 s, a constant 1/6 unit per
        // second.
        float xpos = 1f;
        float s = 6;
        seq.Append(transform.DOLocalMoveX(-xpos, s).SetRelative().SetEase(Ease.Linear));
        seq.Append(transform.DOLocalMoveX(2 * xpos, 2 * s).SetRelative().SetEase(Ease.Linear));
        seq.Append(transform.DOLocalMoveX(-xpos, s).SetRelative().SetEase(Ease.Linear));
    }

    /// <summary>
    /// The relative moves add to (0,0), so the board ends where it started after 32.4 s.
    /// </summary>
    public void move3(Sequence seq)
    {
        Debug.Log("call Board.move3");
        seq.Append(transform.DOLocalMove(new Vector2(-2, 1), 5.6f).SetRelative().SetEase(Ease.Linear));
        seq.Append(transform.DOLocalMoveY(-2, 5).SetRelative().SetEase(Ease.Linear));
        seq.Append(transform.DOLocalMove(new Vector2(2, 1), 5.6f).SetRelative().SetEase(Ease.Linear));
        seq.Append(transform.DOLocalMove(new Vector2(2, 1), 5.6f).SetRelative().SetEase(Ease.Linear));
        seq.Append(transform.DOLocalMoveY(-2, 5).SetRelative().SetEase(Ease.Linear));
        seq.Append(transform.DOLocalMove(new Vector2(-2, 1), 5.6f).SetRelative().SetEase(Ease.Linear));
    }
}
