namespace Net.Core.Communication.Serial.Async.Terminal{
}
