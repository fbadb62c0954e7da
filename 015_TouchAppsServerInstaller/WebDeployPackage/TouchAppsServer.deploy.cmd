@echo off
rem Web Deploy of the Touch Apps Server package (TouchAppsServer.zip, built from 014) with the values of
rem TouchAppsServer.SetParameters.xml; /T shows what would change, /Y deploys. Needs msdeploy.exe (Windows).
set MSDEPLOY="%ProgramFiles%\IIS\Microsoft Web Deploy V3\msdeploy.exe"
set MODE=-whatif
if /I "%1"=="/Y" set MODE=
%MSDEPLOY% -source:package="%~dp0TouchAppsServer.zip" -dest:auto -verb:sync -setParamFile:"%~dp0TouchAppsServer.SetParameters.xml" %MODE% %2 %3 %4 %5
