using System.Windows;
using SyteRa.AppData;

namespace SyteRa
{
    /// <summary>
    /// Interaction logic for Registration.xaml: creates a new account
    /// </summary>
    public partial class Registration : Window
    {
        public Registration()
        {
            InitializeComponent();
        }

        private void btn_register_Click(object sender, RoutedEventArgs e)
        {
            UserRegistration registration = new UserRegistration();
            registration.on_OnCompleteRegistration += Registration_on_OnCompleteRegistration;
            registration.addUserToInfusioSoft(txtbox_firstname.Text, txtbox_username.Text, txtbox_email.Text, txtbox_password.Password, txtbox_phone.Text);
        }

        /// <summary>
        /// Raised on another thread, with the new contact's id, or an empty or null id on failure.
        /// </summary>
        private void Registration_on_OnCompleteRegistration(string Id)
        {
            this.Dispatcher.Invoke(() =>
            {
                if (!string.IsNullOrEmpty(Id))
                {
                    MessageBox.Show("Your account has been created, please sign in");
                    Authentication authentication = new Authentication();
                    authentication.Show();
                    this.Close();
                }
                else
                {
                    MessageBox.Show("The account could not be created, Try again");
                }
            });
        }
    }
}
