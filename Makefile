# Builds every part into bin/: the native stand-ins (stubs/*/NAME.c -> bin/libNAME.so, the name
# Mono looks for when the code imports NAME.dll), then every C# project (tests/ last), then
# runs the tests under Mono. A part that does not compile yet keeps its project as NAME.wip.csproj.
CSPROJ  := $(filter-out %.wip.csproj tests/%,$(wildcard */*.csproj stubs/*/*.csproj))
NATIVE  := $(patsubst %.c,bin/lib%.so,$(notdir $(wildcard stubs/*/*.c)))
XUNIT   := $(HOME)/.nuget/packages/xunit.runner.console/2.9.3/tools/net462/xunit.console.exe

vpath %.c $(wildcard stubs/*)

.PHONY: all native managed test clean
all: native managed

native: $(NATIVE)

bin/lib%.so: %.c
	@mkdir -p bin
	gcc -shared -fPIC -O2 -Wall -o $@ $<

managed:
	for p in $(CSPROJ) tests/Tests.csproj; do dotnet build -nologo -v q "$$p" || exit 1; done

# The tests run in their own AppDomain: unloading it ends the threads that the sidebar leaves
# running, as the browser's process end does. A native crash ends the run with its stack traces
# rather than in Mono's crash dump, which can hang; the run is bounded in time all the same.
test: all
	cd bin && MONO_IOMAP=all MONO_DEBUG=no-gdb-backtrace xvfb-run -a timeout -k 10 1800 mono $(XUNIT) Tests.dll -noshadow

clean:
	rm -rf bin */obj */*/obj
