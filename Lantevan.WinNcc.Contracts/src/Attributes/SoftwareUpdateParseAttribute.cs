/*
 * Tags a field with a file-name regex pattern and a SoftwareVersionAnalyzeType; both are set once
 * in the constructor and are read-only afterwards, one per field.
 */
using System;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.Attributes
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class SoftwareUpdateParseAttribute : Attribute
    {
        public SoftwareUpdateParseAttribute(string fileNameRegexPattern, SoftwareVersionAnalyzeType versionAnalyzeType)
        {
            FileNameRegexPattern = fileNameRegexPattern;
            VersionAnalyzeType = versionAnalyzeType;
        }

        public string FileNameRegexPattern { get; private set; }
        public SoftwareVersionAnalyzeType VersionAnalyzeType { get; private set; }
    }
}
