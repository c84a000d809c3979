namespace RALVAVIK.Lib.Devices
{
    // Define specific local/foreign
    public enum Bx_system_enum
    {
        /// <summary>
        /// Which system family a device belongs to.
        /// </summary>
        B10System,
        B12System
    }
}
