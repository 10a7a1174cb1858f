//@brief 게임 데이터 namespace (GenerateTabControl의 using BMData)
namespace BMData
{
}
