using System;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;
using DrateTo.ServiceInterfaces;

namespace DrateTo.Droid.Services
{
	public class MapService : IMapService
	{		
		/// <summary>
		/// The place is always given as a street in Germany. Failures to open maps are swallowed,
		/// so callers see no error.
		/// </summary>
		public async Task Search(string location)
		{	
			var placemark = new Placemark
			{
				CountryName = "Germany",
				Thoroughfare = location
			};

			var options = new MapLaunchOptions { Name = location };

			try
			{
				await placemark.OpenMapsAsync(options);
			}
			catch(Exception e)
			{

			}
		}
	}
}
