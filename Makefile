# Builds the coredll.dll stand-in, the program and its tests: `make test`, `make run` (README.md).
LIB = stubs/coredll/libcoredll.so
NUGET_PACKAGES ?= $(HOME)/.nuget/packages
XUNIT = $(NUGET_PACKAGES)/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
MONO = LD_LIBRARY_PATH=$(CURDIR)/stubs/coredll

.PHONY: test run

$(LIB): stubs/coredll/coredll.c
	gcc -Wall -shared -fPIC -o $@ $<

test: $(LIB)
	dotnet build tests
	$(MONO) xvfb-run -a mono $(XUNIT) tests/bin/Debug/net48/rowChan.Tests.dll -noshadow

run: $(LIB)
	dotnet build src
	$(MONO) $(if $(DISPLAY),,xvfb-run -a) mono src/bin/Debug/net48/rowChan.exe
