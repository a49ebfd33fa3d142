/*
 * Runs ExportService as a Windows service; ServiceBase.Run blocks until the service control
 * manager stops it.
 */
using System.Reflection;
using System.ServiceProcess;
using Talrabex.Library;

[assembly: AssemblyFileVersion(TalrabexConstants.AssemblyFileVersion)]

namespace Talrabex.ExportService.Service
{
    public static class Program
    {
        static void Main()
        {
            ServiceBase.Run(new ExportService());
        }
    }
}
