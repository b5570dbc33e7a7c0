/*
 * Supplies product settings to the boot service: portable use is allowed, startup auto-renews a
 * subscription, and the product code and required licence role are fixed strings; it also builds
 * the About text.
 */
using System.Text;
using WelmeLio.ApplicationCore.Boot.Services;

namespace DataPlus.WPFGUI.Services;

public class AppProductDataPlusService : AppProductService
{
    public override bool AllowPortable => true;

    public override StartupType StartupMode => StartupType.AutoRenewSubscription;

    public override string ProductCode => "DATA-PLUS";
    public override string LicenseRolesRequired => "LITE";

    public override string GetAboutText()
    {
        // Builds WPF inline markup (Span, Hyperlink, LineBreak); the <%...%> tokens are left
        // unreplaced in the returned string.
        StringBuilder sbText = new StringBuilder();

        sbText.Append("<Span FontFamily=\"Verdana\" FontSize=\"14\">");
        sbText.Append("Thank you for using <Hyperlink NavigateUri=\"<%ProductURL%>\"><%ProductName%></Hyperlink>; we hope that it will be useful to you.");
        sbText.Append("<LineBreak/><LineBreak/>");

        sbText.Append("<Hyperlink NavigateUri=\"<%ProductURL%>\"><%ProductName%></Hyperlink> has been designed to be simple and efficient to use, but if you have any suggestions or other feedback please feel free to contact us by visiting the <Hyperlink NavigateUri=\"<%FeedbackURL%>\">website</Hyperlink>, or clicking the feedback link.");
        sbText.Append("<LineBreak/><LineBreak/>");

        sbText.Append("To check for updates please visit <Hyperlink NavigateUri=\"<%CompanyURL%>\"><%CompanyName%></Hyperlink>.");

        // Closes the Span opened first, so the fragment stays well-formed.
        sbText.Append("</Span>");

        return sbText.ToString();
    }
}
