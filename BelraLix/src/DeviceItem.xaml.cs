/*
 * A WPF control that shows the commands of one DeviceEntity and sends them, keeping the entity's
 * State in step with replies. Setting DeviceEntity calls LoadDeviceData, which fills wpCommand
 * with either a 0–255 slider or one button per enabled command. Both paths end in btn_Click, which
 * sends a generated command string through the helper and sets State on a successful receipt.
 * State also changes when the helper raises ReceivedEvent with a STATE message naming this
 * device's ID. State changes then refresh ImgIcoState, and Control_Click opens a control window
 * chosen from the device's type.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Data;
using System.Threading;
using System.Windows.Threading;
using System.ComponentModel;
using Commun;

namespace BelraLix
{
    public partial class DeviceItem : UserControl
    {
       /// <summary>
       /// Helper from CommonHelper.Create(); it sends commands and raises ReceivedEvent with
       /// incoming messages.
       /// </summary>
       private CommonHelper commonHelper =CommonHelper.Create();

       public DeviceItem()
       {
           InitializeComponent();
           // Every message the helper raises reaches this control, so commonHelper_ReceivedEvent
           // filters by this device's ID.
           commonHelper.ReceivedEvent += new ReceivedEventHandler(commonHelper_ReceivedEvent);
       }


        #region//--------------------------------属性依赖---------------

        public static readonly DependencyProperty IsExpandProperty =
          DependencyProperty.Register("IsExpand", typeof(bool), typeof(DeviceItem),
              new FrameworkPropertyMetadata(false, IsExpandPropertyChanged));

        public bool IsExpand
        {
            get { return (bool)GetValue(IsExpandProperty); }
            set { SetValue(IsExpandProperty, value); }
        }

        [TypeConverter("System.Windows.Markup.DependencyPropertyConverter, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35, Custom=null")]
        static void IsExpandPropertyChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs args)
        {
            DeviceItem control = dobj as DeviceItem;
        }


        /// <summary>
        /// Setting this property is what builds the command panel, through
        /// DeviceEntityPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty DeviceEntityProperty =
         DependencyProperty.Register("DeviceEntity", typeof(DeviceEntity), typeof(DeviceItem),
             new FrameworkPropertyMetadata(null, DeviceEntityPropertyChanged));

        public DeviceEntity DeviceEntity
        {
            get { return (DeviceEntity)GetValue(DeviceEntityProperty); }
            set { SetValue(DeviceEntityProperty, value); }
        }



        static void DeviceEntityPropertyChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs args)
        {
            DeviceItem control = dobj as DeviceItem;
            if (control.DeviceEntity != null)
            {
                // Any property change of the entity, State included, rebuilds the whole command
                // panel.
                control.DeviceEntity.PropertyChanged += (o, e) => { control.LoadDeviceData(); };

                // The handler above fires only on later changes, so the panel is built once here
                // as well.
                control.LoadDeviceData();
            }
        }

        #endregion

        private void LoadDeviceData()
        {
            // Returning before Clear leaves the panel's previous children in place when there is
            // no entity or command list.
            if (DeviceEntity == null || DeviceEntity.CommandList == null)
            {
                return;
            }

            // Removing before adding keeps a single subscription, even though this method runs on
            // every property change of the entity.
            DeviceEntity.PropertyChanged -= new PropertyChangedEventHandler(DeviceEntity_PropertyChanged);
            DeviceEntity.PropertyChanged += new PropertyChangedEventHandler(DeviceEntity_PropertyChanged);
            wpCommand.Children.Clear();

            // These type IDs get one slider instead of command buttons.
            if (DeviceEntity.DeviceTypeID == 2 || DeviceEntity.DeviceTypeID == 13 || DeviceEntity.DeviceTypeID == 14 || DeviceEntity.DeviceTypeID == 15 || DeviceEntity.DeviceTypeID == 31)
            {
                Slider slider = new Slider();
                slider.ValueChanged += (o, e) =>
                {
                };
                // The command is sent on mouse release rather than in ValueChanged, so a drag
                // sends one command. A temporary CommandEntity carries the slider value, e.g.
                // "128", and is wrapped in an unattached Button so btn_Click can read it through
                // DataContext as it does for real buttons.
                slider.PreviewMouseUp += (o, e) =>
                {
                    if (DeviceEntity.CommandList.Count > 0)
                    {
                        CommandEntity comand1 = new CommandEntity();
                        comand1.CommandTypeValue =slider.Value.ToString();
                        Button fakeButton = new Button();
                        fakeButton.DataContext = comand1;
                        btn_Click(fakeButton, null);
                    }
                };

                // Minimum 0, maximum 255 and snapping to ticks of 1 keep Value a whole number, so
                // Value.ToString() gives strings like "128".
                slider.Width = 120;
                slider.Minimum = 0;
                slider.Maximum = 255;
                slider.TickFrequency = 1;

                slider.IsSnapToTickEnabled = true;

                // OneWay binding: the slider follows State through CommandIDConvert, but moving it
                // never writes State. A State that is not numeric shows as 0.
                Binding binding = new Binding("State");
                binding.Mode = BindingMode.OneWay;
                binding.Converter = new CommandIDConvert();
                binding.ConverterParameter = DeviceEntity;
                binding.Source = DeviceEntity;
                slider.SetBinding(Slider.ValueProperty, binding);


                StackPanel sp = new StackPanel();
                sp.Orientation = System.Windows.Controls.Orientation.Horizontal;

                TextBlock closeText = new TextBlock() { Text = App.Resource("DeviceItem_Close"), HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Center };
                TextBlock openText = new TextBlock() { Text = App.Resource("DeviceItem_Open"), HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Center };

                sp.Children.Add(closeText);
                sp.Children.Add(slider);
                sp.Children.Add(openText);
                wpCommand.Children.Add(sp);

            }
            else
            {
                // A button is made only when both the device and the command are enabled, so a
                // disabled device gets an empty panel.
                foreach (CommandEntity temp in DeviceEntity.CommandList)
                {
                    if (DeviceEntity.Enabled && temp.Enabled)
                    {
                        // For types 41–43 a single button opens a dedicated window instead. The
                        // break stops after the first enabled command, so exactly one such button
                        // appears when any enabled command exists.
                        if (DeviceEntity.DeviceTypeID==41 || DeviceEntity.DeviceTypeID==42 || DeviceEntity.DeviceTypeID==43)
                        {
                            Button btn2 = new Button();
                            btn2.Style =Application.Current.Resources["CommandBtnStyle"] as Style;
                            btn2.Content = App.Resource("DeviceItem_Open2");
                            btn2.Margin = new Thickness(3);
                            btn2.Click += new RoutedEventHandler(btn2_Click);
                            btn2.Tag = DeviceEntity;
                            wpCommand.Children.Add(btn2);
                            break;
                        }


                        // The button's DataContext is the command, which btn_Click reads to build
                        // the string it sends.
                        Button btn = new Button();
                        btn.Style = Application.Current.Resources["CommandBtnStyle"] as Style;
                        btn.Content = temp.CommandDisplayName;
                        btn.DataContext = temp;
                        btn.Margin = new Thickness(3);
                        btn.ToolTip = temp.CommandDisplayName;

                        btn.Click += new RoutedEventHandler(btn_Click);
                        wpCommand.Children.Add(btn);
                    }
                }
            }
        }




        private void btn2_Click(object sender, RoutedEventArgs e)
        {
            DeviceEntity d = (sender as Button).Tag as DeviceEntity;
            if (d == null)
            {
                return;
            }

            // Type IDs other than 41, 42 and 43 fall through and open nothing.
            switch (d.DeviceTypeID.ToString())
            {
                case "41":
                    DeviceTVWindow window = new DeviceTVWindow(d);
                    // Owning the dialog by the main window keeps it modal over that window.
                    window.Owner = Application.Current.MainWindow;
                    window.ShowDialog();
                    break;
                case "42":
                    DeviceAirWindow window2 = new DeviceAirWindow(d);
                    window2.Owner = Application.Current.MainWindow;
                    window2.ShowDialog();
                    break;
                case "43":
                    DeviceDVDWindow window3 = new DeviceDVDWindow(d);
                    window3.Owner = Application.Current.MainWindow;
                    window3.ShowDialog();
                    break;
            }
        }

        void DeviceEntity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only State changes matter here. The icon becomes the ImgIco of the first command
            // whose CommandTypeValue equals State. For example, State "255" with a command valued
            // "255" shows that command's icon; with no match, the device's own ImgIco is used.
            if (e.PropertyName == "State")
            {
                var q = DeviceEntity.CommandList.Where(f => f.CommandTypeValue == DeviceEntity.State);
                if (q.Count() > 0)
                {
                    DeviceEntity.ImgIcoState = q.First().ImgIco;
                }
                else
                {
                    DeviceEntity.ImgIcoState = DeviceEntity.ImgIco;
                }
            }
        }


        void btn_Click(object sender, RoutedEventArgs e)
        {        
            try
            {
                Button btn = sender as Button;
                CommandEntity comand = btn.DataContext as CommandEntity;
               
                // The command string is built by CommandHelper from the device and the chosen
                // command, whether that command is real or the slider's temporary one.
                string data =CommandHelper.GenerateDeviceCommandString(DeviceEntity, comand);

          
                SocketAsyncEventArgs args = new SocketAsyncEventArgs();
                // The reply is handled only when args.Error is null; errors are dropped without a
                // message. Work that touches DeviceEntity is posted to the UI thread with
                // BeginInvoke.
                args.Completed += new SocketAsyncEventArgs.CompletedHander( sae =>{
                       if (args.Error == null)
                       {
                           Dispatcher.BeginInvoke(new ThreadStart(  () =>
                           {
                               string msg = args.Data.ToString();
                               string normalMessage = App.Resource("Exec") + " " + string.Format("{0}-{1}-{2},{3}.",
                                   this.DeviceEntity.AreaName,
                                   this.DeviceEntity.DeviceName,
                                   comand.CommandDisplayName,
                                   CommandHelper2.ReceiptMessageConverter(msg));

                               // State changes only when the converted receipt equals the
                               // MessageDic1 resource text, ignoring case. For a slider command,
                               // State becomes the slider value string.
                               if (App.Resource("MessageDic1").Equals(CommandHelper2.ReceiptMessageConverter(msg), StringComparison.OrdinalIgnoreCase))
                               {
                                   this.DeviceEntity.State = comand.CommandTypeValue;
                               }
                           }));                          
                       }
                });
                // Exceptions thrown while generating or sending show in a message box; exceptions
                // raised later inside the Completed callback are not caught here.
                commonHelper.SendAsync(data, args);                           
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }   
        }
     

        void commonHelper_ReceivedEvent(object sender, ReceivedEventArgs e)
        {
            // The work runs synchronously on the UI thread. A STATE message is parsed by removing
            // "*STATE*" and "#" and then splitting on ";" into "id:value" pairs. For example,
            // "*STATE*5:255;7:0#" becomes "5:255" and "7:0", and the device with ID 5 receives
            // "255".
            this.Dispatcher.Invoke(new ThreadStart(() =>
            {
                if (!string.IsNullOrEmpty(e.ReceivedMessage))
                {
                    if (e.ReceivedMessage.Contains("STATE"))
                    {
                        if (this.DeviceEntity == null || this.DeviceEntity.CommandList == null)
                        {
                            return;
                        }

                        string pairs = e.ReceivedMessage.Replace("*STATE*", "").Replace("#", "");
                        if (string.IsNullOrEmpty(pairs))
                        {
                            return;
                        }

                        string[] itemarr = pairs.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string item in itemarr)
                        {
                            try
                            {
                                var parts = item.Split(':');
                                // A pair that does not split into exactly two parts is skipped. A
                                // non-numeric ID throws in int.Parse, and the empty catch swallows
                                // it, so one bad pair does not stop the others.
                                if (parts.Count() == 2)
                                {
                                    int deviceid = int.Parse(parts[0]);
                                    string cmdvalue = parts[1];
                                    if (deviceid == this.DeviceEntity.ID)
                                    {

                                        Dispatcher.Invoke((ThreadStart)(() =>
                                        {
                                            // Only values that match one of the device's commands
                                            // are accepted, so State always holds a known command
                                            // value or keeps its old one.
                                            var temp = this.DeviceEntity.CommandList.Where(f => f.CommandTypeValue == cmdvalue);
                                            if (temp.Count() > 0)
                                            {
                                                this.DeviceEntity.State = cmdvalue;
                                            }
                                        }));

                                    }
                                }

                            }
                            catch
                            {

                            }

                        }
                    }
                }
            }));
        }



        private void CommandContent_Click(object sender, RoutedEventArgs e)
        {
        
        }
   
         
     

        //  打开窗口
        private void Control_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            System.Console.Out.WriteLine("tag:" + btn.Tag);
            // The device comes from the button's DataContext, not from the DeviceEntity property.
            DeviceEntity d = btn.DataContext as DeviceEntity;
            if (d != null)
            {
                int typeid = d.DeviceTypeID;
                // Looks up the commands with this device's type ID and DeviceID 0.
                var list = DataManager.GetCommandEntityList(" and DeviceTypeID="+typeid+" and DeviceID=0","");
                // When there are exactly two such commands, valued "255" and "0", ControlSwitch
                // opens whatever the type is; otherwise the type switch below decides.
                if (list.Count==2)
                {
                    var cmd1 = list.FirstOrDefault(ss => ss.CommandTypeValue == "255");
                    var cmd2 =  list.FirstOrDefault(ss=>ss.CommandTypeValue=="0");
                    if (cmd1!=null && cmd2!=null)
                    {
                        ControlSwitch window = new ControlSwitch(d);
                        window.ShowDialog();
                        return;
                    }

                }


                // Types without a case, including the slider types 2 and 33, open ControlInfrared.
                // Unlike btn2_Click, these windows get no Owner.
                switch (typeid)
                {
                    case 13:
                    case 14:
                        ControlDimmer window2 = new ControlDimmer(d);
                        window2.ShowDialog();
                        break;
                    case 15:
                        ControlColor window3 = new ControlColor(d);
                        window3.ShowDialog();
                        break;
                    case 31:
                    case 33:
                        ControlCurtain window4 = new ControlCurtain(d);
                        window4.ShowDialog();
                        break;
                    case 63:
                        ControlMusic window63 = new ControlMusic(d);
                        window63.ShowDialog();
                        break;                  
                    default:
                        ControlInfrared window5 = new ControlInfrared(d);
                        window5.ShowDialog();
                        break;


                }


            }
        }
    }


    /// <summary>
    /// Turns a State string into an int for the slider binding.
    /// </summary>
    public class CommandIDConvert : System.Windows.Data.IValueConverter
    {

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value or text that does not parse leaves result at 0. For example, "128"
            // gives 128 and "on" gives 0.
            int result=0;
            if(value!=null)
            int.TryParse(value.ToString(),out result );          
            return  result;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion works in one direction only; the slider binding in LoadDeviceData is
            // OneWay, so it never calls this.
            throw new NotSupportedException();
        }
    }
}
