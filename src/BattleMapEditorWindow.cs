/*
 * Base for editor windows; its default handler draws an empty horizontal row.
 */
using UnityEngine;

public abstract class BattleMapEditorWindow {

    protected BattleMapEditorWindow(){

    }

    protected virtual void buildingWindowHandler(int windowID) {
        GUILayout.BeginHorizontal();


        GUILayout.EndHorizontal();

    }

}
