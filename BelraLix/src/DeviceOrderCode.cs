/*
 * Builds the text commands exchanged with the device: each string starts with *HA*, separates
 * fields with * and ends with #. All but LoginDeviceCode embed App.ParameterHelper.IMEI, so that
 * helper must be set before they are called. The other fields are the caller's identifiers,
 * inserted as given.
 */
namespace BelraLix
{
    /// <summary>
    /// 设备使用的指令
    /// </summary>
    public static class DeviceOrderCode
    {
        /// <summary>
        /// "询问是否有效"的指令
        /// </summary>
        public static string LoginDeviceCode
        {
            get
            {
                // A fixed literal with no IMEI, so it can be sent before any parameters are
                // loaded.
                return "*HA*V1*ASK*ALL*CLIENT*CRC#";
            }
        }

        /// <summary>
        /// 更新数据时,返回上传服务器的指令
        /// </summary>
        public static string UpLoadDataRequestCode()
        {
            return $"*HA*1*{App.ParameterHelper.IMEI}*DATABASE*UPLOAD#";
        }

        /// <summary>
        /// 返回上传数据结果
        /// </summary>
        public static string UpLoadDataResponseCode()
        {
            return $"*HA*1*{App.ParameterHelper.IMEI}*DATABASE*OK#";
        }

        /// <summary>
        /// 获取红外指令
        /// </summary>
        public static string GetFingerValueOrder(string AreaId, string DevtypeId, string DevId)
        {
            // Area, device type and device IDs follow CMDSTUDY in that order, and a 0 field closes
            // the command.
            return string.Format("*HA*1*{0}*CMDSTUDY*{1}*{2}*{3}*0#", App.ParameterHelper.IMEI, AreaId, DevtypeId, DevId);
        }


        /// <summary>
        ///  获取防区设备信息
        /// </summary>
        public static string GetAreaDeviceState(string AreaId)
        {
            return string.Format("*HA*1*{0}*STATE*2*{1}#", App.ParameterHelper.IMEI, AreaId);
        }

        /// <summary>
        /// 获取删除某一设备所拥有的控制指令指令
        /// </summary>
        public static string GetDeleteDeviceTypeIdOrder(string DeviceId)
        {
            return string.Format("*HA*1*{0}*DATABASE*DEL*LOCK*{1}#", App.ParameterHelper.IMEI, DeviceId);
        }


    }
}
