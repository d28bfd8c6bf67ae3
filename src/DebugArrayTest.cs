/*
 * Shows that an int array is shared by reference: ten seconds after Start, test writes 8 into
 * element 0 of the array returned by getArray and logs it, then showArray logs the field, which
 * shows the same change.
 */
using UnityEngine;

public class DebugArrayTest : MonoBehaviour
{
    int[] array;

    // Use this for initialization
    void Start()
    {
        //int, int -> normal type
        //int[] -> reference type
        array = new int[]{1,2,3,4,5,6,7,8,9,10};

        // Invoke finds the method by this string, so it must match test exactly.
        Invoke("test",10f);
    }

    //reference type in a function/method return
    public int[] getArray()
    {
        return array;
    }

    public void showArray ()
    {
        
        string temp = string.Empty;
        
        for(int i=0; i < array.Length;i++)
        {
            temp += array[i].ToString()+",";
        }
        
        Debug.Log(temp);
    }

    public void test()
    {
        int[] newArray = getArray();

        newArray[0] = 8;

        string temp = string.Empty;

        for (int i = 0; i < newArray.Length; i++)
        {
            temp += newArray[i].ToString() + ",";
           
        }

        Debug.Log(temp);
        showArray();
    }
}
