/*
 * Adds a toolbar to the active explorer when constructed, with one button each for mail, calendar,
 * contacts and tasks. Each Click handler runs the matching generation method on the add-in's
 * m_Mail, m_Calendar, m_Contact or m_Task object and then clears that object's bIsFirstRun. The
 * nested ConvertImage class subclasses AxHost only to reach its protected
 * GetIPictureDispFromPicture, which turns a .NET image into the picture type that command bar
 * buttons take.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Office;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;

namespace PelvoTec
{
	public partial class ToolBar
	{
		private CommandBar		PIMToolBar;
		/// <summary>
		/// The buttons are held in fields so their wrappers, and the Click handlers attached to
		/// them, stay reachable while the toolbar exists.
		/// </summary>
		private CommandBarButton ButtonMail;
        private CommandBarButton ButtonCalendar;
        private CommandBarButton ButtonContact;
        private CommandBarButton ButtonTask;
        private ThisAddIn m_Addin;

		public ToolBar(ThisAddIn addIn)
		{
			m_Addin = addIn;
			AddToolBar(addIn.Application.ActiveExplorer().CommandBars);
		}

        /// <summary>
        /// Adds the toolbar with the Mail, Calendar, Contact and Task buttons, each Click hooked to
        /// its handler. Only the Mail button has a picture.
        /// </summary>
        public void AddToolBar(CommandBars commandBars)
        {
            // MenuBar is false and Temporary is true, so the bar is not kept after the application
            // closes and is created again on each construction.
            PIMToolBar = commandBars.Add("PridaLin SYNC", MsoBarPosition.msoBarTop, false, true);
            ButtonMail = AddButton("Mail", MailButtonClick);
            ButtonMail.Picture = getImage();
            ButtonCalendar = AddButton("Calendar", CalendarButtonClick);
            ButtonContact = AddButton("Contact", ContactButtonClick);
            ButtonTask = AddButton("Task", TaskButtonClick);
            PIMToolBar.Visible = true;
        }

        private CommandBarButton AddButton(string caption, _CommandBarButtonEvents_ClickEventHandler clickHandler)
        {
            // Type.Missing fills the optional Id, Parameter and Before arguments, so each button
            // is appended after the previous one, and the final true marks it temporary.
            CommandBarButton button = (CommandBarButton)PIMToolBar.Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
            button.Caption = caption;
            button.Click += clickHandler;
            return button;
        }

        private void MailButtonClick(CommandBarButton ctrl, ref bool cancel)
        {
            // Shows a message, times GenerateMailInBackground and shows the elapsed TimeSpan;
            // bIsFirstRun is cleared only after that call returns.
            MessageBox.Show("Start a background thread to generation");	
            DateTime start = DateTime.Now;
            m_Addin.m_Mail.GenerateMailInBackground();
            MessageBox.Show((DateTime.Now - start).ToString());	
            m_Addin.m_Mail.bIsFirstRun = false;
        }

        private void CalendarButtonClick(CommandBarButton ctrl, ref bool cancel)
        {	
            // The full calendar pass runs within the click handler before bIsFirstRun is cleared.
            m_Addin.m_Calendar.GenerateDataFromItems();
            m_Addin.m_Calendar.bIsFirstRun = false;
        }

        private void ContactButtonClick(CommandBarButton ctrl, ref bool cancel)
        {	
            m_Addin.m_Contact.GenerateDataFromItems();
            m_Addin.m_Contact.bIsFirstRun = false;
        }

        private void TaskButtonClick(CommandBarButton ctrl, ref bool cancel)
        {	
            m_Addin.m_Task.GenerateDataFromItems();
            m_Addin.m_Task.bIsFirstRun = false;
        }	
        
        /// <summary>
        /// The embedded mail resource goes through an ImageList that is disposed once the picture
        /// is made; on failure a message is shown and null is returned.
        /// </summary>
        private stdole.IPictureDisp getImage()
        {
            stdole.IPictureDisp image = null;

            try
            {
                using (ImageList imageList = new System.Windows.Forms.ImageList())
                {
                    imageList.Images.Add(Properties.Resources.mail);
                    image = ConvertImage.Convert(imageList.Images[0]);
                }
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return image;
        }

        /// <summary>
        /// Adding the icon to the ImageList turns it into an Image that ConvertImage accepts.
        /// </summary>
        private stdole.IPictureDisp getImage(System.Drawing.Icon inIcon)
        {
            stdole.IPictureDisp image = null;

            try
            {
                using (ImageList imageList = new System.Windows.Forms.ImageList())
                {
                    imageList.Images.Add(inIcon);
                    image = ConvertImage.Convert(imageList.Images[0]);
                }
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return image;
        }

        public sealed class ConvertImage : System.Windows.Forms.AxHost
        {
            /// <summary>
            /// The null passed to the base is the AxHost class id; the constructor is private and
            /// Convert is static, so no instance is needed.
            /// </summary>
            private ConvertImage() : base(null)
            {
            }

            public static stdole.IPictureDisp Convert(System.Drawing.Image image)
            {
                return (stdole.IPictureDisp)System.Windows.Forms.AxHost.GetIPictureDispFromPicture(image);
            }
        }
	}
}
