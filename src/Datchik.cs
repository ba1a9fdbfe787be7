/*
 * A trigger sensor. When an object whose name contains "ball" leaves it, it reports its d_num and
 * that ball component to the test script; entering only logs.
 */
using UnityEngine;

public class Datchik : MonoBehaviour
{
    public test tst;
    public int d_num = 1;

    void Start()
    {
    }

    public void OnTriggerEnter(Collider other)
    {
        Debug.Log("call Datchik.OnTriggerEnter: " + other.name);
    }

    public virtual void OnTriggerExit(Collider other)
    {
        Debug.Log("call Datchik.OnTriggerExit: " + other.name);
        if (other.name.Contains("ball") == true)
        {
            ball b = other.gameObject.GetComponent<ball>();
            tst.onDatchikFire(d_num, b);
        }
    }

}
