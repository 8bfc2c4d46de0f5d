/*
 * Maps an update package's file name to the update types whose name patterns it fits, and takes a
 * version string from the name when the pattern has one. The constructor fills a static table that
 * links each SoftwareUpdateType to one or more rules. Each rule is a case-insensitive regex paired
 * with a SoftwareVersionAnalyzeType. Parse runs every rule of every type against
 * FileContainer.Name and yields a ParseResult for each match, so one name can produce several
 * results. The two lookup methods read the same table, and because it is static every instance
 * shares whatever the latest constructor call wrote.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Text.RegularExpressions;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts {
  /// <summary>
  /// Holds no instance state; every member works on the static table below.
  /// </summary>
  public class SoftwareUpdateVersionParser {
    /// <summary>
    /// Shared by every instance but filled only by the instance constructor. Each type key maps to
    /// an ordered list of rules, and a type with no key here makes ContainsSoftwareUpdateType
    /// return false.
    /// </summary>
    private static readonly IDictionary<SoftwareUpdateType, List<ParseRule>> parseRules = new Dictionary<SoftwareUpdateType, List<ParseRule>>();

    /// <summary>
    /// Uses indexer assignment rather than Add, so building a second instance overwrites the same
    /// keys instead of throwing on duplicates. Every pattern is anchored with ^ at the start and
    /// matched with IgnoreCase, so "HW1000_DRIV_4.2-1.LZH" fits the same rules as its lower-case
    /// form.
    /// </summary>
    public SoftwareUpdateVersionParser() {
      // The Windows-analyzed rules have no Version group, so Parse reports a null version for
      // them. This type and BusinessMail share one pattern, so a name that fits yields a result
      // for each.
      parseRules[SoftwareUpdateType.ClientWithReverseFW]
        = new List<ParseRule> { new ParseRule {
          FileNameRegexPattern = @"^driv_fsa.lzh",
          VersionAnalyzeType = SoftwareVersionAnalyzeType.Windows } };

      parseRules[SoftwareUpdateType.BusinessMail]
        = new List<ParseRule> {  new ParseRule {
          FileNameRegexPattern = @"^driv_fsa.lzh",
          VersionAnalyzeType = SoftwareVersionAnalyzeType.Windows } };

      parseRules[SoftwareUpdateType.ClientWithoutReverseFW]
        = new List<ParseRule> { new ParseRule {
          FileNameRegexPattern = @"^driv_fsn.lzh",
          VersionAnalyzeType = SoftwareVersionAnalyzeType.Windows } };

      parseRules[SoftwareUpdateType.CoordinatorWithReverseFW]
        = new List<ParseRule> { new ParseRule {
          FileNameRegexPattern = @"^driv_csa.lzh",
          VersionAnalyzeType = SoftwareVersionAnalyzeType.Windows } };

      parseRules[SoftwareUpdateType.CoordinatorWithoutReverseFW]
        = new List<ParseRule> { new ParseRule {
          FileNameRegexPattern = @"^driv_csn.lzh",
          VersionAnalyzeType = SoftwareVersionAnalyzeType.Windows } };

      parseRules[SoftwareUpdateType.CryptoService]
        = new List<ParseRule> { new ParseRule {
          FileNameRegexPattern = @"^clite_a.lzh",
          VersionAnalyzeType = SoftwareVersionAnalyzeType.Windows } };

      // Two rules for one type. The first has no Version group and yields a null version; the
      // second captures "4.1.3-2" from "driv-x86_64-linux-4.1.3-2.lzh". The "linux2" and "linux-"
      // spellings keep a name from fitting both rules.
      parseRules[SoftwareUpdateType.CoordinatorLinux]
        = new List<ParseRule> 
        {
          new ParseRule {
            FileNameRegexPattern = @"^driv-i386-linux2.+\.lzh",
            VersionAnalyzeType = SoftwareVersionAnalyzeType.None
          }, 
          new ParseRule {
            FileNameRegexPattern = @"^driv-(i386|i686|x86_64|arm)-linux-(?<Version>\d\.\d+\.\d+-\d+)\.lzh",
            VersionAnalyzeType = SoftwareVersionAnalyzeType.None
          }
        };
      // Shape shared by many hardware types: prefix, optional "_tag", "_driv", optional "_tag",
      // then "_" and the version. For "hw1000_q_driv_x64_4.2.3-10.lzh" the tags are "_q" and
      // "_x64" and Version is "4.2.3-10"; the two-part form "4.2-10" is also accepted, with the
      // three-part branch tried first. Because "_" must follow the prefix, "hw1000_..." does not
      // fit the hw100 rule, nor "hw100_..." the hw10 rule.
      parseRules[SoftwareUpdateType.HW1000]
        = new List<ParseRule> { new ParseRule {
          FileNameRegexPattern = @"^hw1000(_.+)?_driv(_.+)?_(?<Version>(\d+\.\d+\.\d+-\d+)|(\d+\.\d+-\d+))\.lzh",
          VersionAnalyzeType = SoftwareVersionAnalyzeType.None } };

      parseRules[SoftwareUpdateType.HW100]
        = new List<ParseRule> { new ParseRule {
          FileNameRegexPattern = @"^hw100(_.+)?_driv(_.+)?_(?<Version>(\d+\.\d+\.\d+-\d+)|(\d+\.\d+-\d+))\.lzh",
          VersionAnalyzeType = SoftwareVersionAnalyzeType.None } };

      parseRules[SoftwareUpdateType.HW50]
        = new List<ParseRule> { new ParseRule {
          FileNameRegexPattern = @"^hw50(_.+)?_driv(_.+)?_(?<Version>(\d+\.\d+\.\d+-\d+)|(\d+\.\d+-\d+))\.lzh",
          VersionAnalyzeType = SoftwareVersionAnalyzeType.None } };

      parseRules[SoftwareUpdateType.HWVPNM]
        = new List<ParseRule> { new ParseRule {
          FileNameRegexPattern = @"^hwvpnm(_.+)?_driv(_.+)?_(?<Version>(\d+\.\d+\.\d+-\d+)|(\d+\.\d+-\d+))\.lzh",
          VersionAnalyzeType = SoftwareVersionAnalyzeType.None } };

      parseRules[SoftwareUpdateType.IOS]
        = new List<ParseRule> { new ParseRule {
          FileNameRegexPattern = @"^driv-ios-(?<Version>\d+\.\d+\.\d+-\d+)\.lzh",
          VersionAnalyzeType = SoftwareVersionAnalyzeType.None } };

      parseRules[SoftwareUpdateType.Android]
        = new List<ParseRule> { new ParseRule {
          FileNameRegexPattern = @"^driv-android-(?<Version>\d+\.\d+\.\d+-\d+)\.lzh",
          VersionAnalyzeType = SoftwareVersionAnalyzeType.None } };

      parseRules[SoftwareUpdateType.ViPNetTerminalPrepare]
        = new List<ParseRule> { new ParseRule {
          FileNameRegexPattern = @"^(thinclient|terminal)(_.+)?_driv_prepare(_.+)?_(?<Version>(\d+\.\d+\.\d+-\d+)|(\d+\.\d+-\d+))\.lzh",
          VersionAnalyzeType = SoftwareVersionAnalyzeType.None } };

      parseRules[SoftwareUpdateType.ViPNetTerminal]
        = new List<ParseRule> { new ParseRule {
          // The lookahead keeps "terminal_driv_prepare_4.2-1.lzh", which fits the prepare rule
          // above, from also fitting here. The name has only one "_driv" for the pattern to anchor
          // on.
          FileNameRegexPattern = @"^(thinclient|terminal)(_.+)?_driv(?!_prepare)(_.+)?_(?<Version>(\d+\.\d+\.\d+-\d+)|(\d+\.\d+-\d+))\.lzh",
          VersionAnalyzeType = SoftwareVersionAnalyzeType.None } };

      parseRules[SoftwareUpdateType.CoordinatorLinuxHW10]
        = new List<ParseRule> { new ParseRule {
          FileNameRegexPattern = @"^hw10(_.+)?_driv(_.+)?_(?<Version>(\d+\.\d+\.\d+-\d+)|(\d+\.\d+-\d+))\.lzh",
          VersionAnalyzeType = SoftwareVersionAnalyzeType.None } };

      parseRules[SoftwareUpdateType.CoordinatorLinuxHW2000]
        = new List<ParseRule> { new ParseRule {
          FileNameRegexPattern = @"^hw2000(_.+)?_driv(_.+)?_(?<Version>(\d+\.\d+\.\d+-\d+)|(\d+\.\d+-\d+))\.lzh",
          VersionAnalyzeType = SoftwareVersionAnalyzeType.None } };

      parseRules[SoftwareUpdateType.CoordinatorLinuxHWVA]
        = new List<ParseRule> { new ParseRule {
          // The bare "va" alternative means a name like "va_driv_4.2-1.lzh" fits this rule,
          // CoordinatorVA and StatewatcherVA, giving three results from one Parse call.
          FileNameRegexPattern = @"^(hwva|hw-va|va)(_.+)?_driv(_.+)?_(?<Version>(\d+\.\d+\.\d+-\d+)|(\d+\.\d+-\d+))\.lzh",
          VersionAnalyzeType = SoftwareVersionAnalyzeType.None } };

      parseRules[SoftwareUpdateType.CoordinatorVA]
       = new List<ParseRule> { new ParseRule {
          FileNameRegexPattern = @"^va(_.+)?_driv(_.+)?_(?<Version>(\d+\.\d+\.\d+-\d+)|(\d+\.\d+-\d+))\.lzh",
          VersionAnalyzeType = SoftwareVersionAnalyzeType.None } };

      parseRules[SoftwareUpdateType.CoordinatorLinuxHWMCM]
        = new List<ParseRule> { new ParseRule {
          FileNameRegexPattern = @"^hwmcm(_.+)?_driv(_.+)?_(?<Version>(\d+\.\d+\.\d+-\d+)|(\d+\.\d+-\d+))\.lzh",
          VersionAnalyzeType = SoftwareVersionAnalyzeType.None } };

      parseRules[SoftwareUpdateType.CoordinatorVSG]
        = new List<ParseRule> { new ParseRule {
          FileNameRegexPattern = @"^vsg(_.+)?_driv(_.+)?_(?<Version>(\d+\.\d+\.\d+-\d+)|(\d+\.\d+-\d+))\.lzh",
          VersionAnalyzeType = SoftwareVersionAnalyzeType.None } };

      parseRules[SoftwareUpdateType.CoordinatorVSGARM]
        = new List<ParseRule> { new ParseRule {
          FileNameRegexPattern = @"^vsgarm(_.+)?_driv(_.+)?_(?<Version>(\d+\.\d+\.\d+-\d+)|(\d+\.\d+-\d+))\.lzh",
          VersionAnalyzeType = SoftwareVersionAnalyzeType.None } };

      parseRules[SoftwareUpdateType.CoordinatorLinuxHWKB100]
        = new List<ParseRule> { new ParseRule {
          FileNameRegexPattern = @"^kb100(_.+)?_driv(_.+)?_(?<Version>(\d+\.\d+\.\d+-\d+)|(\d+\.\d+-\d+))\.lzh",
          VersionAnalyzeType = SoftwareVersionAnalyzeType.None } };

      parseRules[SoftwareUpdateType.CoordinatorLinuxHWKB1000]
        = new List<ParseRule> { new ParseRule {
          FileNameRegexPattern = @"^kb1000(_.+)?_driv(_.+)?_(?<Version>(\d+\.\d+\.\d+-\d+)|(\d+\.\d+-\d+))\.lzh",
          VersionAnalyzeType = SoftwareVersionAnalyzeType.None } };

      parseRules[SoftwareUpdateType.CoordinatorLinuxHWKB2000]
        = new List<ParseRule> { new ParseRule {
          // A kb2000 name with "_driv_" also fits the looser CoordinatorKB2000 rule, so both types
          // are reported.
          FileNameRegexPattern = @"^kb2000(_.+)?_driv(_.+)?_(?<Version>(\d+\.\d+\.\d+-\d+)|(\d+\.\d+-\d+))\.lzh",
          VersionAnalyzeType = SoftwareVersionAnalyzeType.None } };


      parseRules[SoftwareUpdateType.CoordinatorHW5000] 
        = new List<ParseRule> {
          new ParseRule {
            // The lookbehind forces Version to begin right after an underscore. For
            // "hw5000_driv_14.4.1-5.lzh", greedy .* would otherwise leave only "4.1-5" to the
            // group; with it, Version is "14.4.1-5". Any text between prefix and version is
            // accepted, with or without "driv".
            FileNameRegexPattern = @"^hw5000_.*(?<=_)(?<Version>(\d+\.\d+\.\d+-\d+)|(\d+\.\d+-\d+))\.lzh",
            VersionAnalyzeType = SoftwareVersionAnalyzeType.None
          }
        };

      parseRules[SoftwareUpdateType.CoordinatorIG10] 
        = new List<ParseRule> {
          new ParseRule {
            // Here the underscores sit inside the optional groups, so the version still has to
            // follow "driv_" or a "_"-ended tag. "ig10_driv_4.2.3-1.lzh" gives "4.2.3-1", while
            // "ig100_..." fails this rule at the "_" after "ig10".
            FileNameRegexPattern = @"^ig10_(.+_)?driv_(.+_)?(?<Version>(\d+\.\d+\.\d+-\d+)|(\d+\.\d+-\d+))\.lzh",
            VersionAnalyzeType = SoftwareVersionAnalyzeType.None
          }
        };

      parseRules[SoftwareUpdateType.CoordinatorIG100] 
        = new List<ParseRule> {
          new ParseRule {
            FileNameRegexPattern = @"^ig100_(.+_)?driv_(.+_)?(?<Version>(\d+\.\d+\.\d+-\d+)|(\d+\.\d+-\d+))\.lzh",
            VersionAnalyzeType = SoftwareVersionAnalyzeType.None
          }
        };

      parseRules[SoftwareUpdateType.CoordinatorKB2000] 
        = new List<ParseRule> {
          new ParseRule {
            FileNameRegexPattern = @"^kb2000_.*(?<=_)(?<Version>(\d+\.\d+\.\d+-\d+)|(\d+\.\d+-\d+))\.lzh",
            VersionAnalyzeType = SoftwareVersionAnalyzeType.None
          }
        };

      parseRules[SoftwareUpdateType.CoordinatorKB5000] 
        = new List<ParseRule> {
          new ParseRule {
            FileNameRegexPattern = @"^kb5000_.*(?<=_)(?<Version>(\d+\.\d+\.\d+-\d+)|(\d+\.\d+-\d+))\.lzh",
            VersionAnalyzeType = SoftwareVersionAnalyzeType.None
          }
        };

      parseRules[SoftwareUpdateType.StatewatcherSHW1000] 
        = new List<ParseRule> {
          new ParseRule {
            // Accepts every name the HW1000 rule accepts, so such a name yields both HW1000 and
            // StatewatcherSHW1000 results.
            FileNameRegexPattern = @"^hw1000_.*(?<=_)(?<Version>(\d+\.\d+\.\d+-\d+)|(\d+\.\d+-\d+))\.lzh",
            VersionAnalyzeType = SoftwareVersionAnalyzeType.None
          }
        };

      parseRules[SoftwareUpdateType.StatewatcherSHW2000] 
        = new List<ParseRule> {
          new ParseRule {
            // Likewise overlaps the CoordinatorLinuxHW2000 rule for names containing "_driv_".
            FileNameRegexPattern = @"^hw2000_.*(?<=_)(?<Version>(\d+\.\d+\.\d+-\d+)|(\d+\.\d+-\d+))\.lzh",
            VersionAnalyzeType = SoftwareVersionAnalyzeType.None
          }
        };

      parseRules[SoftwareUpdateType.StatewatcherVA] 
        = new List<ParseRule> {
          new ParseRule {
            FileNameRegexPattern = @"^va_.*(?<=_)(?<Version>(\d+\.\d+\.\d+-\d+)|(\d+\.\d+-\d+))\.lzh",
            VersionAnalyzeType = SoftwareVersionAnalyzeType.None
          }
        };

      parseRules[SoftwareUpdateType.CoordinatorHWRPi] 
        = new List<ParseRule> {
          new ParseRule {
            // The "hwrpi_" and "rpi_" prefixes cannot both start one name, so this type is
            // reported at most once per name.
            FileNameRegexPattern = @"^hwrpi_.*(?<=_)(?<Version>(\d+\.\d+\.\d+-\d+)|(\d+\.\d+-\d+))\.lzh",
            VersionAnalyzeType = SoftwareVersionAnalyzeType.None
          },
          new ParseRule {
            FileNameRegexPattern = @"^rpi_.*(?<=_)(?<Version>(\d+\.\d+\.\d+-\d+)|(\d+\.\d+-\d+))\.lzh",
            VersionAnalyzeType = SoftwareVersionAnalyzeType.None
          }
        };

      parseRules[SoftwareUpdateType.xF100] 
        = new List<ParseRule> {
          new ParseRule {
            // xF rules allow a single digit before the first dot. "xf100_driv_4.3.2-7.lzh" gives
            // "4.3.2-7", but "xf100_driv_14.3.2-7.lzh" fits no xF rule, because the version must
            // start right after an underscore.
            FileNameRegexPattern = @"^xf100_(.+_)?driv_(.+_)?(?<Version>(\d\.\d+\.\d+-\d+)|(\d\.\d+-\d+))\.lzh",
            VersionAnalyzeType = SoftwareVersionAnalyzeType.None
          }
        };

      parseRules[SoftwareUpdateType.xF1000] 
        = new List<ParseRule> {
          new ParseRule {
            FileNameRegexPattern = @"^xf1000_(.+_)?driv_(.+_)?(?<Version>(\d\.\d+\.\d+-\d+)|(\d\.\d+-\d+))\.lzh",
            VersionAnalyzeType = SoftwareVersionAnalyzeType.None
          }
        };

      parseRules[SoftwareUpdateType.xF2000] 
        = new List<ParseRule> {
          new ParseRule {
            FileNameRegexPattern = @"^xf2000_(.+_)?driv_(.+_)?(?<Version>(\d\.\d+\.\d+-\d+)|(\d\.\d+-\d+))\.lzh",
            VersionAnalyzeType = SoftwareVersionAnalyzeType.None
          }
        };

      parseRules[SoftwareUpdateType.xF5000] 
        = new List<ParseRule> {
          new ParseRule {
            FileNameRegexPattern = @"^xf5000_(.+_)?driv_(.+_)?(?<Version>(\d\.\d+\.\d+-\d+)|(\d\.\d+-\d+))\.lzh",
            VersionAnalyzeType = SoftwareVersionAnalyzeType.None
          }
        };

      parseRules[SoftwareUpdateType.xF100DPI] 
        = new List<ParseRule> {
          new ParseRule {
            // A DPI version is one digit, a dot, one digit, an underscore, then three two-digit
            // parts: "xf100_3.1_10.20.30_dpi.lzh" gives "3.1_10.20.30". These names lack "driv_",
            // so they do not fit the xF100 rule, and the "_dpi" suffix keeps driv names out of
            // this one.
            FileNameRegexPattern = @"^xf100_(.+_)?(?<Version>(\d\.\d_\d\d\.\d\d.\d\d))_dpi\.lzh",
            VersionAnalyzeType = SoftwareVersionAnalyzeType.None
          }
        };

      parseRules[SoftwareUpdateType.xF1000DPI] 
        = new List<ParseRule> {
          new ParseRule {
            FileNameRegexPattern = @"^xf1000_(.+_)?(?<Version>(\d\.\d_\d\d\.\d\d.\d\d))_dpi\.lzh",
            VersionAnalyzeType = SoftwareVersionAnalyzeType.None
          }
        };

      parseRules[SoftwareUpdateType.xF2000DPI] 
        = new List<ParseRule> {
          new ParseRule {
            FileNameRegexPattern = @"^xf2000_(.+_)?(?<Version>(\d\.\d_\d\d\.\d\d.\d\d))_dpi\.lzh",
            VersionAnalyzeType = SoftwareVersionAnalyzeType.None
          }
        };

      parseRules[SoftwareUpdateType.xF5000DPI] 
        = new List<ParseRule> {
          new ParseRule {
            FileNameRegexPattern = @"^xf5000_(.+_)?(?<Version>(\d\.\d_\d\d\.\d\d.\d\d))_dpi\.lzh",
            VersionAnalyzeType = SoftwareVersionAnalyzeType.None
          }
        };

      parseRules[SoftwareUpdateType.xFVA] 
        = new List<ParseRule> {
          new ParseRule {
            FileNameRegexPattern = @"^xfva_(.+_)?driv_(.+_)?(?<Version>(\d\.\d+\.\d+-\d+)|(\d\.\d+-\d+))\.lzh",
            VersionAnalyzeType = SoftwareVersionAnalyzeType.None
          }
        };

      parseRules[SoftwareUpdateType.xFVADPI] 
        = new List<ParseRule> {
          new ParseRule {
            FileNameRegexPattern = @"^xfva_(.+_)?(?<Version>(\d\.\d_\d\d\.\d\d.\d\d))_dpi\.lzh",
            VersionAnalyzeType = SoftwareVersionAnalyzeType.None
          }
        };

      parseRules[SoftwareUpdateType.ClientForLinux]
        = new List<ParseRule> {
          new ParseRule {
            // Same driv layout as the xF rules, with the single-digit leading number, under the
            // "client-linux_" prefix.
            FileNameRegexPattern = @"^client-linux_(.+_)?driv_(.+_)?(?<Version>(\d\.\d+\.\d+-\d+)|(\d\.\d+-\d+))\.lzh",
            VersionAnalyzeType = SoftwareVersionAnalyzeType.None
          }
        };


      parseRules[SoftwareUpdateType.ConnectForAndroid] 
        = new List<ParseRule> {
          new ParseRule {
            FileNameRegexPattern = @"^connect_android_(.+_)?driv_(.+_)?(?<Version>(\d\.\d+\.\d+\.\d+))\.lzh",
            VersionAnalyzeType = SoftwareVersionAnalyzeType.None
          }
        };

      parseRules[SoftwareUpdateType.ConnectForWindows] 
        = new List<ParseRule> {
          new ParseRule {
            FileNameRegexPattern = @"^connect_windows_(.+_)?driv_(.+_)?(?<Version>(\d\.\d+\.\d+\.\d+))\.lzh",
            VersionAnalyzeType = SoftwareVersionAnalyzeType.None
          }
        };
    }

    /// <summary>
    /// True only for types the constructor registered.
    /// </summary>
    public bool ContainsSoftwareUpdateType(SoftwareUpdateType type) {
      return parseRules.ContainsKey(type);
    }

    /// <summary>
    /// Indexes the table directly, so an unregistered type throws KeyNotFoundException; check
    /// ContainsSoftwareUpdateType first. The result is a lazy projection with one entry per rule,
    /// which means two entries for CoordinatorLinux and CoordinatorHWRPi.
    /// </summary>
    public IEnumerable<SoftwareVersionAnalyzeType> GetSoftwareVersionAnalyzeTypes(SoftwareUpdateType type) {
      return parseRules[type].Select(i => i.VersionAnalyzeType);
    }

    /// <summary>
    /// This is an iterator, so nothing runs until the result is enumerated, and a null file or Name
    /// fails only then. Each rule is tried independently and every hit yields a result, so one name
    /// can produce several types. Order follows the dictionary's enumeration, then rule order
    /// within a type. An empty sequence means no pattern fit.
    /// </summary>
    public IEnumerable<ParseResult> Parse(FileContainer file) {
      foreach (var rule in parseRules) {
        foreach (var ruleItem in rule.Value) {
          var match = Regex.Match(file.Name, ruleItem.FileNameRegexPattern,
          RegexOptions.IgnoreCase);

          if (match.Success) {
            string version = null;
            // A pattern with no Version group can still be indexed by that name. The returned
            // group reports failure, so the version stays null.
            if (match.Groups["Version"].Success) {
              version = match.Groups["Version"].Value;
            }
            yield return new ParseResult(rule.Key, version);
          }
        }
      }
    }

    /// <summary>
    /// Pairs one pattern with the analyze type that GetSoftwareVersionAnalyzeTypes reports; Parse
    /// uses only the pattern.
    /// </summary>
    private class ParseRule {
      public string FileNameRegexPattern { get; set; }
      public SoftwareVersionAnalyzeType VersionAnalyzeType { get; set; }
    }

    /// <summary>
    /// Type is the dictionary key whose rule matched. Version is the captured text or null, kept as
    /// a string and never parsed into numbers.
    /// </summary>
    public class ParseResult {

      public ParseResult(SoftwareUpdateType type, string version) {
        Type = type;
        Version = version;
      }
      public SoftwareUpdateType Type { get; set; }
      public string Version { get; set; }
    }
  }

}
