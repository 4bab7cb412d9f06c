namespace Net.Core.Communication.Scoket
{
}
