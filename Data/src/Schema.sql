-- The program's database: run by SqliteHelper when the database file is missing and by
-- DataHelper.DatabaseInitialize. Tables and columns are the ones the program's SQL and DataManager use.
create table [Parameters] ([ID] integer primary key autoincrement, [ParaName] varchar(50), [ParaValue] varchar(200), [Enabled] boolean default 1, [Description] varchar(200));
create table LockUser (ID Integer Primary Key, LockDevID Integer, Name Nvarchar(50), FingerValuE Nvarchar(100), ModeID Nvarchar(10) Default 0, AutoDisArm Nvarchar(10) Default 0, Enable Nvarchar(10) Default 1, PushEvent Nvarchar(10) Default 1);
create table [Area] ([AreaID] integer primary key autoincrement, [AreaName] nvarchar(50), [ParentAreaID] integer default 0, [Index] integer default 0, [ImgIco] nvarchar(100));
create table [Devices] ([ID] integer primary key autoincrement, [DeviceName] nvarchar(50), [AreaID] integer, [DeviceTypeID] integer, [Index] integer default 0, [Enabled] boolean default 1, [ImgIco] nvarchar(100), [Addr] nvarchar(50), [IrdaID] integer, [IrdaModule] nvarchar(20));
create table [DeviceTypeGrp] ([ID] integer primary key autoincrement, [GrpID] integer, [GRPName] nvarchar(50), [Index] integer default 0, [ImgIco] nvarchar(100), [Descrption] nvarchar(200));
create table [DeviceType] ([ID] integer primary key autoincrement, [DeviceTypeName] nvarchar(50), [DeviceGRPID] integer, [Index] integer default 0, [ImgIco] nvarchar(100), [Enabled] boolean default 1);
-- Commands belong to a device type; DeviceID is set only on commands a device owns itself.
create table [Command] ([ID] integer primary key autoincrement, [DeviceTypeID] integer, [DeviceID] integer default 0, [CommandName] nvarchar(50), [CommandDisplayName] nvarchar(50), [CommandTypeValue] nvarchar(50), [Index] integer default 0, [Enabled] boolean default 1, [ImgIco] nvarchar(100));
create table [Comcmd] ([ID] integer primary key autoincrement, [DevID] integer, [DispName] nvarchar(50), [aliasName] nvarchar(50), [Index] integer default 0, [Description] nvarchar(200), [ImgIco] nvarchar(100));
create table [ComcmdDetail] ([ID] integer primary key autoincrement, [ComCmdID] integer, [CommandTypeID] integer, [DevID] integer, [Delay] integer default 0, [Index] integer default 0, [Description] nvarchar(200));
create table [Scene] ([SceneID] integer primary key autoincrement, [SceneName] nvarchar(50), [SceneDisplayName] nvarchar(50), [AreaID] integer default 0, [Index] integer default 0, [Enabled] boolean default 1, [ImgIco] nvarchar(100), [IsSecvice] boolean default 0);
create table [SceneCommands] ([SceneCommandID] integer primary key autoincrement, [SceneID] integer, [AreaID] integer, [DeviceID] integer, [CommandID] integer, [CMDValue] integer, [SceneCommandDelay] integer default 0, [Index] integer default 0, [Enabled] boolean default 1, [Description] nvarchar(200));
create table [SceneExe] ([ID] integer primary key autoincrement, [SceneID] integer);
create table [SceneMusic] ([ID] integer primary key autoincrement, [SceneID] integer, [Area] integer, [Mode] integer, [Volume] integer, [MusicCMD] integer, [MusicName] nvarchar(200));
create table [SceneSecurity] ([ID] integer primary key autoincrement, [SceneID] integer, [SecurityAreaID] integer, [SecurityCMD] integer, [SecurityDelay] integer default 0);
create table [Task] ([ID] integer primary key autoincrement, [Name] nvarchar(50), [Type] integer, [FunctionID] integer, [ExecStyle] integer, [Index] integer default 0, [Enabled] boolean default 1, [ImgIco] nvarchar(100), [AreaID] integer default 0, [State] integer default 0);
create table [TaskCondition] ([ID] integer primary key autoincrement, [TaskID] integer, [DevArea] integer, [DevID] integer, [CompareMode] integer, [Value] real, [Index] integer default 0, [Description] nvarchar(200));
create table [TaskTime] ([ID] integer primary key autoincrement, [TaskID] integer, [CompareMode] integer, [Date] nvarchar(20), [Hour] integer, [Min] integer, [Index] integer default 0, [Priority] integer default 0);
create table [User] ([ID] integer primary key autoincrement, [UserID] integer default 0, [UserName] nvarchar(50), [Password] nvarchar(50), [UserType] integer default 0, [GRPID] integer default 0);
create table [UserGRP] ([ID] integer primary key autoincrement, [GRPID] integer, [Name] nvarchar(50), [Descript] nvarchar(200));
create table [GRPAuth] ([ID] integer primary key autoincrement, [GRPID] integer, [AreaID] integer);
create table [Host] ([ID] integer primary key autoincrement, [devID] nvarchar(20), [Name] nvarchar(50), [proVersion] nvarchar(20), [IP] nvarchar(50), [communicateType] integer default 0);
create table [GsmScene] ([ID] integer primary key autoincrement, [Name] nvarchar(50), [SceneName] nvarchar(50), [Index] integer default 0, [Enabled] boolean default 1);
create table [Detector] ([ID] integer primary key autoincrement, [Name] nvarchar(50), [Index] integer default 0, [Enabled] boolean default 1, [ImgIco] nvarchar(100));
create table [SecurityDevices] ([INDEX] integer primary key autoincrement, [NAME] nvarchar(50), [AreaType] integer, [SecurityType] integer, [IRCode] nvarchar(200), [IsLinkage] boolean default 0, [CmdType] integer, [CommandID] integer);
create table [IPVideoMonitor] ([INDEX] integer primary key autoincrement, [DeviceID] integer default 0, [NAME] nvarchar(50), [IP] nvarchar(50), [PORT] integer default 0, [USERNAME] nvarchar(50), [PASSWORD] nvarchar(50), [UID] nvarchar(50));
create table [IrdaLib] ([Id] integer primary key autoincrement, [Index] integer default 0, [TypeId] integer, [Name] nvarchar(50), [NameShort] nvarchar(20), [Enabled] integer default 1);

insert into [Parameters] ([ParaName], [ParaValue]) values
('NetMode', '1'), ('IntranetIP', '127.0.0.1'), ('IntranetPort', '8001'), ('OuterNetIP', ''), ('OuterNetPort', '8001'),
('HostIP', '127.0.0.1'), ('HostSubnetMask', '255.255.255.255'), ('HostDefaultGateway', '127.0.0.1'), ('HostPort', '8001'),
('FrontColor', ''), ('Opacity', '1'), ('SkinImg', ''), ('AppVersion', ''), ('ContextTel', ''), ('Web', ''), ('Address', ''),
('IsDisplayDeviceType', 'False'), ('LastUserName', ''), ('LastPassword', ''), ('CurrentUser', ''),
('FtpUserName', 'admin'), ('FtpPassword', 'admin'), ('FtpServicePort', '21'), ('UserID', '1'),
('IsSavePassword', 'False'), ('IsAutoLogin', 'False'), ('DataVersion', '20240101000000'),
('Cam1ip', ''), ('Camip1port', ''), ('Cam1username', ''), ('Cam1userpasswd', ''), ('IMEI', '000000000001'),
('Phone1', ''), ('Phone2', ''), ('Phone3', ''), ('Phone4', ''), ('Phone5', '');

-- A top area, and device-type groups and types to build devices from: group ID 5 holds cameras
-- and GrpID 10 the infrared appliances with brands, as DeviceDetail expects.
insert into [Area] ([AreaID], [AreaName], [ParentAreaID], [Index], [ImgIco]) values (1, '客厅', 0, 1, 'default');
insert into [DeviceTypeGrp] ([ID], [GrpID], [GRPName], [Index]) values
(1, 1, '灯光', 1), (2, 2, '窗帘', 2), (3, 3, '音乐', 3), (5, 5, '摄像头', 4), (6, 10, '红外家电', 5);
insert into [DeviceType] ([ID], [DeviceTypeName], [DeviceGRPID], [Index], [ImgIco]) values
(11, '开关', 1, 1, ''), (13, '调光灯', 1, 2, ''), (15, '彩灯', 1, 3, ''), (31, '窗帘', 2, 1, ''), (63, '背景音乐', 3, 1, ''),
(50, '网络摄像头', 5, 1, ''), (6, '红外遥控', 6, 1, ''), (41, '电视', 6, 2, ''), (42, '空调', 6, 3, ''), (43, 'DVD', 6, 4, '');
insert into [Command] ([DeviceTypeID], [CommandName], [CommandDisplayName], [CommandTypeValue], [Index]) values
(11, 'ON', '开', '255', 1), (11, 'OFF', '关', '0', 2),
(31, 'OPEN', '开', '255', 1), (31, 'STOP', '停', '128', 2), (31, 'CLOSE', '关', '0', 3);
