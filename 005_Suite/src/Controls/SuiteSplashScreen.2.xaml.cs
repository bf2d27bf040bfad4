/*
 * Splash window that offers fixed image paths, a product name and a version, plus a load message
 * and progress value. Setting either of the last two raises PropertyChanged so bound controls
 * refresh while loading advances.
 */
using ConfigSuite;
using System.ComponentModel;
using System.Windows;

namespace Suite.Controls;

public partial class SuiteSplashScreen : Window, INotifyPropertyChanged
{
	private string loadDescription;

	private double progressBarIncr;

	public string LogoImage => "../images/QUAMELINLogo.jpg";

	public string RobotImage => "../images/QUAMELINRobot.jpg";

	public string ProductName => "QUAMELIN SmartView";

	public string ProductVersion => Configuration.Version.JalleTixVersion;

	public string LoadDescription
	{
		get
		{
			if (loadDescription != null)
			{
				return loadDescription;
			}
			// Never hands out null; an unset message reads as empty text.
			return "";
		}
		set
		{
			loadDescription = value;
			// The string must match the property name exactly, or bindings miss the update.
			SetChanged("LoadDescription");
		}
	}

	public double ProgressBarIncr
	{
		get
		{
			return progressBarIncr;
		}
		set
		{
			progressBarIncr = value;
			SetChanged("ProgressBarIncr");
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;

	public SuiteSplashScreen()
	{
		InitializeComponent();
	}

	protected void SetChanged(string PropertyName)
	{
		// With no subscribers attached, setting a value raises nothing.
		if (this.PropertyChanged != null)
		{
			this.PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
		}
	}
}
