// Stand-in for the LitJson library: MjScoring names its namespace and uses nothing from it.
namespace LitJson
{
}
