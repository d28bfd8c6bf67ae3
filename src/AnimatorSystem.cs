public class AnimatorSystem { public AnimatorSystem(UnityEngine.Transform t){} }
