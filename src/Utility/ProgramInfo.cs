namespace Lanvonor.Utility
{
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Reflection;

    using System.Text.RegularExpressions;



/// <summary>
/// This class is responsible for consolidating all the data that should be wrapped up into a version info
/// struct type and clearly identifying the differences between special build types.
/// </summary>
internal static class ProgramInfo
{
    private static Regex versionRegex = new Regex(@"^D*(?<version>\d+\.\d+).*$", RegexOptions.IgnoreCase);

    public static string FileVersion
    {
        get
        {
            return fileVersion();
        }
    }

    private static string fileVersion()
    {
        var executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
        var versionInfo = FileVersionInfo.GetVersionInfo(executingAssembly.Location);

        var isDemo = false;
        #if DEMO
	        isDemo = true;
        #endif

        return string.Format("{0}{1}", 
            ((isDemo) ? "D" : ""), 
            versionInfo.FileVersion);
    }


    /// <summary>
    /// This version removes the Demo prefix so it can be parsed
    /// </summary>
    public static decimal? VersionNum
    {
        get 
        {
            var m = versionRegex.Match(fileVersion());
            decimal? v = null;
            try
            {
                v = decimal.Parse(m.Groups["version"].Value, CultureInfo.InvariantCulture);
            }
            catch
            {
                v = null;
            }
            return v;
        }
    }
    /// <summary>
    /// Gets the title of the running program.
    /// </summary>
    /// <remarks>
    /// This method would do nothing without the AssemblyTitle attribute defined
    /// </remarks>
    public static string Title
    {
        get
        {
            object[] attributes = Assembly.GetCallingAssembly().GetCustomAttributes(
                typeof(AssemblyTitleAttribute), false);

            if (attributes.Length > 0)
            {
                AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                if (titleAttribute.Title.Length > 0)
                {
                    return titleAttribute.Title;
                }
            }

            return Path.GetFileNameWithoutExtension(
                System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
        }
    }



    /// <summary>
    /// Gets the product name of the running program.
    /// </summary>
    /// <remarks>
    /// This method would do nothing without the AssemblyProduct attribute defined
    /// </remarks>
    public static string ProductName
    {
        get
        {
            object[] attributes = Assembly.GetCallingAssembly().GetCustomAttributes(
                typeof(AssemblyProductAttribute), false);

            if (attributes.Length > 0)
            {
                AssemblyProductAttribute productAttribute = (AssemblyProductAttribute)attributes[0];
                return productAttribute.Product;
            }

            return string.Empty;
        }
    }



    /// <summary>
    /// Gets the description of the running program.
    /// </summary>
    /// <remarks>
    /// This method would do nothing without the AssemblyDescription attribute defined
    /// </remarks>
    public static string Description
    {
        get
        {
            object[] attributes = Assembly.GetCallingAssembly().GetCustomAttributes(
                typeof(AssemblyDescriptionAttribute), false);

            if (attributes.Length > 0)
            {
                AssemblyDescriptionAttribute descriptionAttribute =
                    (AssemblyDescriptionAttribute)attributes[0];
                return descriptionAttribute.Description;
            }

            return string.Empty;
        }
    }


    /// <summary>
    /// Gets the copyright notice for the running program.
    /// </summary>
    /// <remarks>
    /// This method would do nothing without the AssemblyCopyright attribute defined
    /// </remarks>
    public static string Copyright
    {
        get
        {
            object[] attributes = Assembly.GetCallingAssembly().GetCustomAttributes(
                typeof(AssemblyCopyrightAttribute), false);

            if (attributes.Length > 0)
            {
                AssemblyCopyrightAttribute copyrightAttribute = (AssemblyCopyrightAttribute)attributes[0];
                return copyrightAttribute.Copyright;
            }

            return string.Empty;
        }
    }


    /// <summary>
    /// Gets the company name for the running program.
    /// </summary>
    /// <remarks>
    /// This method would do nothing without the AssemblyCompany attribute defined
    /// </remarks>
    public static string CompanyName
    {
        get
        {
            object[] attributes = Assembly.GetCallingAssembly().GetCustomAttributes(
                typeof(AssemblyCompanyAttribute), false);

            if (attributes.Length > 0)
            {
                AssemblyCompanyAttribute companyAttribute = (AssemblyCompanyAttribute)attributes[0];
                return companyAttribute.Company;
            }

            return string.Empty;
        }
    }


    

    /// <summary>
    /// Gets the email address from the programmers distributor.
    /// </summary>
    /// <remarks>
    /// Simarlily to how the AssemblyCompany attribute is implemented, this method creates a static
    /// method that only pulls the attribute, but contains an easy to read name.
    /// 
    /// If you create an AssemblyEmailAddressAttribute, you will not need to create another
    /// static method (just like the AssemblyCompany attribute). This function is possible
    /// because the attribute will have a "Value" property.
    /// </remarks>
    public static string EmailAddress
    {
        get
        {
            object[] attributes = Assembly.GetCallingAssembly().GetCustomAttributes(
                typeof(AssemblyEmailAddress), false);

            if (attributes.Length > 0)
            {
                AssemblyEmailAddress emailAddress = (AssemblyEmailAddress)attributes[0];
                return emailAddress.Value;
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Gets the web address from the person responsible for this mess.
    /// </summary>
    /// <remarks>
    /// Similarly to how the AssemblyCompany attribute is implemented, this method creates a static
    /// method that only pulls the attribute, but contains an easy to read name.
    /// 
    /// If you create an AssemblyWebAddressAttribute, you will not need to create another
    /// static method (just like the AssemblyCompany attribute). This function is possible
    /// because the attribute will have a "Value" property.   
    /// </remarks>
    public static string WebAddress
    {
        get
        {
            object[] attributes = Assembly.GetCallingAssembly().GetCustomAttributes(
                typeof(AssemblyWebAddress), false);

            if (attributes.Length > 0)
            {
                AssemblyWebAddress webAddress = (AssemblyWebAddress)attributes[0];
                return webAddress.Value;
            }

            return string.Empty;
        }
    }


}

}
