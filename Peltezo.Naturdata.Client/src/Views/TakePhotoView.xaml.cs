/*
 * Webcam dialog that picks a camera, captures into a Pictures subfolder and returns the snapshot's
 * path. On load it finds the integrated cameras. With none it shows a message and never starts
 * capture. With one it labels it, and with several it shows a picker. Taking a photo stores the
 * path in ImagePath and closes with DialogResult true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Peltezo.Naturdata.Client.Helpers;
using Microsoft.Expression.Encoder.Devices;
using System.Drawing;
using System.IO;

namespace Peltezo.Naturdata.Client.Views
{
    public partial class TakePhotoView : Window
    {
        public TakePhotoView()
        {
            InitializeComponent();
            // Frame rate and size are set before any device is attached or capture starts.
            WebcamCtrl.FrameRate = 30;
            WebcamCtrl.FrameSize = new System.Drawing.Size(640, 480);

            Loaded += (_, __) =>
            {
                var cameras = DeviceHelper.FindIntegratedCameras();
                if (cameras.Count == 0)
                {
                    MessageBox.Show("The application cannot find the camera on your computer", "NaturAppl", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                else if (cameras.Count == 1)
                {
                    _cameraNameLabel.Content = cameras[0].Name;
                    WebcamCtrl.VideoDevice = cameras[0];
                }
                else
                {
                    _cameraBox.Visibility = Visibility.Visible;
                    _cameraBox.ItemsSource = cameras;
                    _cameraBox.DisplayMemberPath = "Name";
                    _cameraBox.SelectedIndex = 0;
                    WebcamCtrl.VideoDevice = cameras[0];
                    // Subscribing after SelectedIndex is set means the preselected first camera
                    // does not run the handler again.
                    _cameraBox.SelectionChanged += _cameraBox_SelectionChanged;
                }

                SetupWebcam();
                WebcamCtrl.StartCapture();
            };
        }

        void _cameraBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var device = _cameraBox.SelectedValue as EncoderDevice;
            if (device == null)
            {
                return;
            }

            WebcamCtrl.VideoDevice = device;
            WebcamCtrl.StartCapture();
        }

        void SetupWebcam()
        {
            // Folder "NaturAppl" under My Pictures is created if absent and becomes the snapshot
            // target.
            var imageFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "NaturAppl");
            if (!Directory.Exists(imageFolder))
            {
                Directory.CreateDirectory(imageFolder);
            }

            WebcamCtrl.ImageDirectory = imageFolder;
        }

        /// <summary>
        /// Only TakePhoto_Clicked sets this, so it stays null when the dialog closes another way.
        /// </summary>
        public string ImagePath { get; private set; }

        void TakePhoto_Clicked(object sender, RoutedEventArgs e)
        {
            ImagePath = WebcamCtrl.TakeSnapshot();
            DialogResult = true;
            Close();
        }
    }
}
