/// <summary>
/// Calling either member has no effect, since both bodies are empty.
/// </summary>
public class TreasureChestFactory {
    public TreasureChestFactory() {
    }
    public void createTreasureChest(TID TID, int level) {
    }
}
