// STAND-IN for stdole (the OLE Automation types), not the real assembly: only IPictureDisp, the
// picture type Office command bar buttons and ribbon images are handed. The add-in makes one from
// a bitmap with AxHost.GetIPictureDispFromPicture and only passes it on, so no member is needed.
namespace stdole
{
	public interface IPictureDisp
	{
	}
}
