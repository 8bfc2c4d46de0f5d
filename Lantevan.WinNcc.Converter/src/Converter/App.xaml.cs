/*
 * Parses the converter's command line, builds the main window and turns the window's outcome into
 * the process exit code. Arguments are joined with '#' and split at '/', and each piece is read as
 * a name and exactly one value. A malformed piece, a bad network number, a bad standalone flag or
 * an unreadable license file shows a message and shuts down with code 1. Exactly one of a license
 * file or a network number is required. Because shutdown is explicit, the process ends only
 * through these error paths, the unhandled-exception handler or the window's Closed handler.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ConverterResources = Lantevan.WinNcc.Converter.Properties.Resources;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.UICommon;
using Lantevan.WinNcc.UICommon.Commands.HelpCommands;
using Lantevan.WinNcc.DosNccConverter;
using Lantevan.WinNcc.Licensing;
using Lantevan.WinNcc.ServerDependencies;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Converter
{
    /// <summary>
    /// Контроллер приложения
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // вешаем обработчик исключений для того, чтобы 
            // исключения при конвертации корректно выводились в лог файл и окно
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            DispatcherUnhandledException += (sender, eventArgs) =>
                {
                    // Marking the exception handled keeps the dispatcher from tearing the process
                    // down, so the error can be logged and reported before the controlled shutdown
                    // with code 1.
                    eventArgs.Handled = true;
                    WinNccLogger.WriteError(eventArgs.Exception, "Converter");
                    MessageBox.Show(ConverterResources.CriticalErrorOccuredDuringConverting, ConverterResources.ConvertationError);
                    Shutdown(1);
                };

            // Contains compares whole arguments, so only the exact tokens "/license" or "/network"
            // count. Without either of them no network number can be obtained.
            if (e.Args.Length == 0 || (!e.Args.Contains("/license") && !e.Args.Contains("/network")))
            {
                MessageBox.Show(ConverterResources.NetworkNumberOrLicenseFileMustBeSet, ConverterResources.CommandLineParametersParsingError);
                Shutdown(1);
                return;
            }

            // Appending '#' after every argument and then splitting at '/' regroups the tokens per
            // switch. For the arguments /network 5 /server srv, the text is
            // "/network#5#/server#srv#", which splits into "", "network#5#" and "server#srv#".
            StringBuilder paramsBuilder = new StringBuilder();
            foreach (var arg in e.Args)
            {
                paramsBuilder.Append(arg);
                paramsBuilder.Append("#");
            }

            string[] paramsArr = paramsBuilder.ToString().Split(new[] { '/' });

            // The empty piece before the first '/' is dropped here, as is any blank piece.
            List<string> parsedConsoleParams = paramsArr.Where(s => !string.IsNullOrWhiteSpace(s)).ToList();

            // параметры по умолчанию
            string webServer = ".\\winnccsql";
            // These defaults apply when the matching switch is absent; standalone mode is assumed
            // unless "/standalone false" is given.
            int networkNumber = 0;
            bool isStandalone = true;

            // Giving both switches at once is refused, since each would set the network number and
            // the later one would win.
            if ((e.Args.Contains("/license") && e.Args.Contains("/network")))
            {
                MessageBox.Show(ConverterResources.NetworkAndLinceseCannotBeSetSimultaneously, ConverterResources.CommandLineParametersParsingError);
                Shutdown(1);
                return;
            } 

            foreach (var curParams in parsedConsoleParams)
            {
                // Trimming the trailing '#' before splitting keeps an empty last element out:
                // "network#5#" becomes "network#5" and then the pair ["network", "5"]. A switch
                // with no value, or with several values, gives a count other than two and falls to
                // the error branch.
                var paramsNameValues = Regex.Split(curParams.TrimEnd(new char[] { '#' }), "#");

                if (paramsNameValues.Length == 2)
                {
                    // Names are matched case-sensitively and unknown names are skipped without
                    // error. A repeated name is overwritten by its last occurrence.
                    switch (paramsNameValues[0])
                    {
                        case "server":
                            webServer = paramsNameValues[1];
                            break;
                        case "network":
                            int tmpNetworkNumber;
                            bool success = int.TryParse(paramsNameValues[1], NumberStyles.Integer, null, out tmpNetworkNumber);
                            // Only positive integers are accepted: "0", "-3" or "abc" all end
                            // startup with an error.
                            if (success && tmpNetworkNumber > 0)
                            {
                                networkNumber = tmpNetworkNumber;
                            }
                            else
                            {
                                MessageBox.Show(ConverterResources.NetworkParameterMustBeAnInteger, ConverterResources.CommandLineParametersParsingError);
                                Shutdown(1);
                                return;
                            }
                            break;
                        case "standalone":
                            bool standaloneParam;
                            // bool.TryParse accepts "true" or "false" in any letter case; anything
                            // else is an error.
                            bool conversionResult = bool.TryParse(paramsNameValues[1], out standaloneParam);
                            if (conversionResult)
                            {
                                isStandalone = standaloneParam;
                            }
                            else
                            {
                                MessageBox.Show(ConverterResources.StandaloneParameterMustBeTrueOrFalse, ConverterResources.CommandLineParametersParsingError);
                                Shutdown(1);
                                return;
                            }
                            break;
                        case "license":
                            var licenseParser = new LicenseRegFileParser();
                            try
                            {
                                // The network number is taken from the parsed license. A missing
                                // or malformed file, or any exception while reading it, is logged
                                // and stops startup.
                                var license = licenseParser.Parse(paramsNameValues[1]);
                                networkNumber = license.NetworkInformation.NetworkNumber;
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ConverterResources.LicenseFileDoesNotExistOrIncorrect, ConverterResources.CommandLineParametersParsingError);
                                WinNccLogger.WriteError(ex, "Converter");
                                Shutdown(1);
                                return;
                            }
                            break;
                        case "lcid":
                            int lcid;
                            // An unparsable culture id is ignored silently, and the current
                            // culture stays in effect.
                            bool result = Int32.TryParse(paramsNameValues[1], out lcid);
                            if (!result)
                                break;

                            CultureInfo culture = new CultureInfo(lcid);
                            CultureHelper.SetDefaultCulture(culture);
                            break;
                        case "login":
                            // The login is handed to the database converter before any window
                            // exists.
                            DbConverter.SetUserLogin(paramsNameValues[1]);
                            break;
                        default:
                            // неизвестный параметр
                            break;
                    }             
                }
                else
                {
                    // This branch is reached for a piece like "standalone" with no value, or
                    // "server#a#b" from "/server a b"; the piece's name is shown in the message.
                    if (paramsNameValues.Length > 0)
                    {
                        MessageBox.Show(string.Format(ConverterResources.ErrorDuringParameterParsing, paramsNameValues[0]), ConverterResources.CommandLineParametersParsingError);
                    }
                    Shutdown(1);
                    return;
                }
            }

            // The window receives the final network number, server and mode, and it sets
            // ConversionStarted once a conversion is launched.
            Lantevan.WinNcc.Converter.MainWindow window = new Lantevan.WinNcc.Converter.MainWindow(networkNumber, webServer, isStandalone);
            window.Closed += (param0, param1) =>
            {
                // Exit code 0 means the user got as far as starting a conversion; closing the
                // window before that yields 1.
                int exitCode = (window.ConversionStarted) ? 0 : 1;
                Shutdown(exitCode);
            };
            // The Help command on this window opens the help topic "Converting.htm".
            window.CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, delegate(object sender, ExecutedRoutedEventArgs parameter) { ShowHelpCommandBase.ShowHelp(HelpNavigator.Topic, "Converting.htm"); }));
            window.Show();
        }
    }
}
