public class SXPartSys : SXBase
{
}
