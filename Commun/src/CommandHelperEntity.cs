using Data;

namespace Commun
{
    /// <summary>
    /// The builders that take Data's entities.
    /// </summary>
    public static partial class CommandHelper
    {
        /// <summary>
        /// 设备命令: the device command carrying the command's type value.
        /// </summary>
        public static string GenerateDeviceCommandString(DeviceEntity device, CommandEntity command)
        {
            return deviceCommand(1, Imei, device.AreaID, device.DeviceTypeID, device.ID, int.Parse(command.CommandTypeValue));
        }

        /// <summary>
        /// 场景关联: hands the scene's commands to the host as "area:device:value;" so that
        /// sceneCommand can run it there.
        /// </summary>
        public static string GenerateSceneRelateString(SceneEntity scene)
        {
            string commands = string.Empty;
            foreach (SceneCommandEntity command in scene.SceneCommandList)
            {
                commands += string.Format("{0}:{1}:{2};", command.AreaID, command.DeviceID, command.CMDValue);
            }
            return Host("RELATE", scene.SceneID, commands);
        }
    }
}
