public class SpriteAnimation { }
