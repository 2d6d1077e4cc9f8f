/*
 * The device half of the analytics identity, read once from PitayaDataUtils at Init: id, model,
 * operating system, resolution, memory, CPU and region. Only the region can change afterwards.
 */
namespace EvleRix.Data
{
    /// <summary>
    /// Keeps seven device strings, taken by the constructor in field order. The getters return them
    /// exactly as stored, and SetRegion replaces the region alone, leaving the other six as they
    /// were.
    /// </summary>
    public class Device
    {
        private string m_DeviceID;
        private string m_DeviceModel;
        private string m_OperatingSystem;
        private string m_Resolusion;
        private string m_MemorySize;
        private string m_Cpu;
        private string m_Region;

        /// <summary>
        /// Each argument is stored as given, with no check for null or empty text, so a getter
        /// returns null whenever null was passed in.
        /// </summary>
        public Device(string deviceID, string deviceModel, string operatingSystem, string resolusion, string memorySize, string cpu, string region)
        {
            m_DeviceID = deviceID;
            m_DeviceModel = deviceModel;
            m_OperatingSystem = operatingSystem;
            m_Resolusion = resolusion;
            m_MemorySize = memorySize;
            m_Cpu = cpu;
            m_Region = region;
        }

        public string GetDeviceID()
        {
            return m_DeviceID;
        }

        public string GetDeviceModel()
        {
            return m_DeviceModel;
        }

        public string GetOperatingSystem()
        {
            return m_OperatingSystem;
        }

        public string GetResolusion()
        {
            return m_Resolusion;
        }

        public string GetMemorySize()
        {
            return m_MemorySize;
        }

        public string GetCpu()
        {
            return m_Cpu;
        }

        public string GetRegion()
        {
            return m_Region;
        }

        /// <summary>
        /// Overwrites the region with no checks, so the next GetRegion call returns this value,
        /// null included.
        /// </summary>
        public void SetRegion(string region)
        {
            m_Region = region;
        }
    }
}
