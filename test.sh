#!/usr/bin/env bash
# Builds the Presenter, its tests and the stand-ins, then runs the tests under Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/Presenter.Tests
bash stubs/win32/build.sh src/bin/Debug/net48 tests/Presenter.Tests/bin/Debug/net48
mkdir -p /tmp/presenter-tests
LANG=en_US.UTF-8 LocalAppData=/tmp/presenter-tests MONO_IOMAP=all PATH="$PWD/stubs/msiexec:$PATH" \
  xvfb-run -a -s "-screen 0 1280x800x24" mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe \
  tests/Presenter.Tests/bin/Debug/net48/Presenter.Tests.dll -noshadow -appdomains denied "$@"
