build:
	dotnet build -o out
	cc -shared -fPIC -o out/libkernel32.so stubs/kernel32.c
	cp -a stubs/python stubs/launcher out/

test: build
	sh tests/launcher_test.sh

.PHONY: build test
