/*
 * Reports delegates that appear more than once in an array by comparing every pair and sending one
 * combined Unity error message.
 */
using UnityEngine;
using System;
using System.Text;


public class DelegateExtensions
{
    public DelegateExtensions ()
    {
    }

    
    public static void checkForRepeatedDelegates( Delegate[] dlist )
    {
        if(dlist.Length > 0) {
            bool repeatedMsg = true;
            StringBuilder sb = new StringBuilder();

            for(int i = 0; i < dlist.Length; i++) {
                for(int j = 0; j < dlist.Length; j++) {
                    // Each duplicate pair matches twice, as (i,j) and (j,i), so targets are listed
                    // twice. The header uses only the first repeated method name.
                    if(i != j && dlist[i] == dlist[j]) {

                        if(repeatedMsg) {
                            repeatedMsg = false;
                            sb.AppendLine( "Delegate Repeaded: " + dlist[i].Method.Name );
                        }

                        sb.AppendLine( "Target: " + dlist[i].Target );
                    }
                }
            }

            if(sb.Length > 0)
                UnityEngine.Debug.LogError(sb.ToString());
        }
    }
}
