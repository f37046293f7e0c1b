/*
 * Shows a page title and four status icons in a 1920x100 header strip. Each Set method copies the
 * image of a hidden OK or error picture box into the visible icon. Those hidden boxes are set up
 * in the designer part and load their images from the control's resources.
 */
namespace ATM
{
    public partial class StatusBanner : UserControlATM
    {
        public string Title
        {
            get { return labelTitle.Text; }
            set
            {
                // Null or empty values are ignored, so the label keeps its current text (at first
                // the designer text) instead of being blanked.
                if (value?.Length > 0)
                {
                    labelTitle.Text = value;
                }
            }
        }

        public StatusBanner()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Any status other than Monitor.Status.Normal shows the error image, not only one specific
        /// error value. The same swap is repeated below for the token, cash and sensor icons, and
        /// the hidden source boxes stay invisible throughout.
        /// </summary>
        public void SetServer(Monitor.Status status)
        {
            try
            {
                if (status == Monitor.Status.Normal)
                {
                    pictureServer.Image = pictureServerOK.Image;
                }
                else
                {
                    pictureServer.Image = pictureServerError.Image;
                }
            }
            catch (System.Exception ex)
            {
                // The exception goes to the base control's CatchException along with this method
                // and the status argument, instead of propagating from here.
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), new object[] { status });
            }
        }

        public void SetToken(Monitor.Status status)
        {
            try
            {
                if (status == Monitor.Status.Normal)
                {
                    pictureToken.Image = pictureTokenOK.Image;
                }
                else
                {
                    pictureToken.Image = pictureTokenError.Image;
                }
            }
            catch (System.Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), new object[] { status });
            }
        }

        public void SetCash(Monitor.Status status)
        {
            try
            {
                if (status == Monitor.Status.Normal)
                {
                    pictureCash.Image = pictureCashOK.Image;
                }
                else
                {
                    pictureCash.Image = pictureCashError.Image;
                }
            }
            catch (System.Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), new object[] { status });
            }
        }

        public void SetSensor(Monitor.Status status)
        {
            try
            {
                if (status == Monitor.Status.Normal)
                {
                    pictureSensor.Image = pictureSensorOK.Image;
                }
                else
                {
                    pictureSensor.Image = pictureSensorError.Image;
                }
            }
            catch (System.Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), new object[] { status });
            }
        }
    }
}
