/*
 * Holds static helpers shared across the application: an MD5 hash shortener, the DisplayType codes
 * and a process-wide list of master devices. addMaster parses a '*'-separated message and appends
 * a MasterEntity only when no entry has the same IMEI. getMaster finds an entry by that IMEI. Both
 * methods use the same public static list, and the shown code does no locking around it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace BelraLix
{
    public  class Commons
    {
        public const string SkinFilePath = "../../Image/bj";

        public static String MD5Encrypt(String strText)
        {
            // FormsAuthentication returns the digest as a hex string, 32 characters for MD5.
            string encryptedStuff = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(strText, "MD5");
            if (null != encryptedStuff && encryptedStuff.Length >= 24)
            {
                // Keeps the 16 hex digits at indexes 8 through 23 and lowercases them, giving the
                // short 16-character MD5 form.
                encryptedStuff = encryptedStuff.Substring(8, 16).ToLower();
            }
            return encryptedStuff;
        }
        /// <summary>
        /// The numeric values 1, 2 and 99 are used as dictionary keys when CommandDetail builds its
        /// type labels.
        /// </summary>
        public enum DisplayType
        {
            MenuCmd = 1,
            MenuAttachCmd = 2,
            Other = 99
        }
        /// <summary>
        /// A single static list shared by every caller; entries are only ever added here, never
        /// removed.
        /// </summary>
        public static List<Data.MasterEntity> listMaster = new List<Data.MasterEntity>();
        public static void addMaster(String strMaster)
        {
            if (strMaster != null && strMaster.Length > 0)
            {
               String [] itms= strMaster.Split('*');
               // At least 11 fields are needed because indexes up to 10 are read, and field 4 must
               // be exactly "MASTER".
               if (itms.Length >= 11)
                {
                   if (itms[4].Equals("MASTER"))
                   {
                       try
                       {
                           String imei = itms[5];
                           String IntranetIP = itms[6];
                           String IPSubnet = itms[7];
                           String DefaultIPGateway = itms[8];
                           String DNS = itms[9];
                           // A trailing '#' is stripped before parsing, so "8080#" gives 8080; a
                           // non-numeric port throws, and the empty catch drops the whole message.
                           int IntranetPort = Int32.Parse(itms[10].Replace("#", ""));
                           bool iscontains = false;
                           // Linear search by IMEI; a repeated message for a known IMEI leaves the
                           // existing entry's addresses and port unchanged.
                           for (int i = 0;i<listMaster.Count;i++)
                           {
                               Data.MasterEntity item = listMaster[i];
                               if (item != null && item.IMEI != null && item.IMEI.Equals(imei))
                               {
                                     iscontains = true;
                                   break;
                               }

                           }
                           if (!iscontains)
                           {
                               System.Console.Out.WriteLine("not exits");
                               Data.MasterEntity addItem = new Data.MasterEntity();
                               addItem.IMEI = imei;
                               addItem.IntranetIP = IntranetIP;
                               addItem.IPSubnet = IPSubnet;
                               addItem.DefaultIPGateway = DefaultIPGateway;
                               addItem.DNS = DNS;
                               addItem.IntranetPort = IntranetPort;
                               listMaster.Add(addItem);
                           }
                           else
                           {
                               System.Console.Out.WriteLine("exits");
                           }
                       }
                       catch { };   

                   }
                }
             

            }

        }
       /// <summary>
       /// Returns the first entry whose IMEI equals deviceID, or null when there is none.
       /// </summary>
       public static Data.MasterEntity getMaster(String deviceID)
       {
           for (int i = 0; i < listMaster.Count; i++)
           {
               Data.MasterEntity item = listMaster[i];
               System.Console.Out.WriteLine("item:" + item.IMEI);
               if (item != null && item.IMEI != null && item.IMEI.Equals(deviceID))
               {
                   return item; 
               }

           }
           return null;
       }
    }
}
