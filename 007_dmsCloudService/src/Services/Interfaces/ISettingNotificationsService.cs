using System.Threading.Tasks;

namespace dmsCloudService.Services.Interfaces
{
	public interface ISettingNotificationsService
	{
		Task Notify();
	}
}
