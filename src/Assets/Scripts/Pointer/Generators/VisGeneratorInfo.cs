public struct VisGeneratorInfo
{
}
