#!/usr/bin/env bash
# Adds the server's service certificate CN=WinNCC (self-signed, made by Mono's makecert) to LocalMachine/TrustedPeople,
# where the server (WinNccServerController.PublishService) looks it up, as the product's installer does. Mono's certmgr
# refuses that store; X509Store.Add works. Does nothing when the store has one. Run as root.
set -euo pipefail
dir=$(mktemp -d)
trap 'rm -rf "$dir"' EXIT
makecert -r -n "CN=WinNCC" -p12 "$dir/winncc.pfx" winncc >/dev/null
csharp <<EOF2
using System.Security.Cryptography.X509Certificates;
var store = new X509Store(StoreName.TrustedPeople, StoreLocation.LocalMachine);
store.Open(OpenFlags.ReadWrite);
if (store.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, "CN=WinNCC", false).Count == 0) store.Add(new X509Certificate2("$dir/winncc.pfx", "winncc"));
store.Close();
EOF2
