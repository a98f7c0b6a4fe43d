using System;
using System.Text;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;

namespace DrateTo.TeacherStudio.ViewModels;

public partial class AboutSettingsViewModel : ObservableObject
{
	private readonly IStorageService _storageService;
	private readonly IApplicationInfoService _applicationInfoService;
	private readonly ILauncherService _launcherService;
	private readonly ICultureService _cultureService;
	private readonly IAssetsService _assetsService;
	private string _about;
	private string _librariesCrossplatform;

	/// <summary>
	/// Loading starts on first read; the getter returns the current value at once and raises About
	/// when the markdown arrives.
	/// </summary>
	public string About 
	{
		get
		{
			if(string.IsNullOrEmpty(_about))
			{
				LoadAbout();
			}
			return _about;
		}
	}

	public string LibrariesCrossplatform
	{
		get
		{
			if (string.IsNullOrEmpty(_librariesCrossplatform))
			{
				LoadLibrariesCrossplatform();
			}
			return _librariesCrossplatform;
		}
	}

	public AboutSettingsViewModel(IStorageService storageService, 
		IApplicationInfoService applicationInfoService, 
		ILauncherService launcherService,
		ICultureService cultureService, 
		IAssetsService assetsService)
	{
		_storageService = storageService;
		_applicationInfoService = applicationInfoService;
		_launcherService = launcherService;
		_cultureService = cultureService;
		_assetsService = assetsService;
	}

	/// <summary>
	/// With addInfo, wraps the file's lines with a heading of app name and version at the top and
	/// EULA and privacy links at the bottom.
	/// </summary>
	private async Task<string> LoadMarkdown(string path, bool addInfo = false)
	{
		var lines = await _assetsService.ReadLinesFromFileAsync(path);
		var about = new StringBuilder();
		if(addInfo)
		{
			about.Append("# " + _applicationInfoService.GetAppName());
			about.AppendLine();
			about.AppendLine(Resources.AppVersion + ": " + _applicationInfoService.GetApplicationVersion());
			about.AppendLine();
		}
		foreach (var line in lines)
		{
			about.AppendLine(line);
		}
		if(addInfo)
		{
			about.AppendLine();
			// The German culture gets the German link targets; every other culture gets the
			// English ones.
			about.AppendLine("[" + Resources.Eula + "](" + (_cultureService.IsGerman()? "https://app-vendor.example/eula/" : "http://app-vendor.example/end-user-license-agreement-englisch/") + ")");
			about.AppendLine();
			about.AppendLine("[" + Resources.PrivacyPolicy + "](" + (_cultureService.IsGerman()? "https://app-vendor.example/datenschutzerklaerung/" : "http://app-vendor.example/privacy-policy/") + ")");
		}
		return about.ToString();
	}

	private async Task LoadAbout()
	{
		// The German culture reads about.md; every other culture reads about_en.md.
		if(_cultureService.IsGerman())
        { 
			_about = await LoadMarkdown("Data/about.md", true);
		} else
        {
			_about = await LoadMarkdown("Data/about_en.md", true);
		}
		OnPropertyChanged(nameof(About));
	}

	private async Task LoadLibrariesCrossplatform()
	{
		_librariesCrossplatform = await LoadMarkdown("Data/libraries.md", false);
		OnPropertyChanged(nameof(LibrariesCrossplatform));
	}
	
	[RelayCommand]
	void OpenHyperlink(string parameter)
	{
		_launcherService.LaunchUriAsync(new Uri(parameter));
	}

	/// <summary>
	/// Awaits any load not yet done, so the returned text always contains both parts, joined by a
	/// newline.
	/// </summary>
	public async Task<string> GetAllMarkdown()
	{
		if (string.IsNullOrEmpty(_about))
		{
			await LoadAbout();
		}
		if (string.IsNullOrEmpty(_librariesCrossplatform))
		{
			await LoadLibrariesCrossplatform();
		}
		return _about + "\n" + _librariesCrossplatform;
	}
}
