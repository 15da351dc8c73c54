namespace Obtanix.Servlink.Request
{
    /// <summary>
    /// The first byte of each request names the service.
    /// </summary>
    public static class ServiceId
    {
        public const byte GetSymbolTableSize = 1;
        public const byte GetSymbolTable = 2;
        public const byte ReadValue = 3;
        public const byte WriteValue = 4;
        public const byte ReadArray = 5;
        public const byte GetApplicationId = 6;
    }
}
