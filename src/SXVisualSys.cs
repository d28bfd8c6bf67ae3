public class SXVisualSys : SXBase
{
}
