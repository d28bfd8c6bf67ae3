/*
 * A scene the game can load (SceneManager.loadScene), known by its type.
 */
public class GameScene
{
	public EScene sceneType;

	public GameScene(EScene sceneType) {
		this.sceneType = sceneType;
	}

	public bool isVillage() {
		return sceneType == EScene.Village;
	}

	public bool isAttack() {
		return sceneType == EScene.Attack;
	}

	public bool isScout() {
		return sceneType == EScene.Scout;
	}

	public bool isReplay() {
		return sceneType == EScene.Replay;
	}

	public bool isAttackOrReplay() {
		return isAttack() || isReplay();
	}
}
