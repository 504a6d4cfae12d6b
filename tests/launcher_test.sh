#!/bin/sh
# Runs each job of the launcher as a user would, from the repository root.
passed=0 failed=0
check() {
  if [ "$2" = "$3" ]; then passed=$((passed + 1)); else
    failed=$((failed + 1)); echo "FAIL $1: got [$2], want [$3]"; fi
}
run="mono out/BowditchLauncher.exe"
nl='
'

out=$($run --headless-check 'my dir\' 'say "hi"'); rc=$?
check "headless run" "$out|$rc" "my dir\\${nl}say \"hi\"|0"

# An error longer than the pipe buffer must not hang the launcher.
long=--$(printf '%080000d' 0)
err=$(timeout 20 $run --headless-check "$long" 2>&1 >/dev/null); rc=$?
case $err in *"unrecognized arguments: $long") err=argparse ;; esac
check "headless error" "$err|$rc" "argparse|2"

out=$($run 'my plot.txt'); rc=$?
check "window start" "$out|$rc" "my plot.txt|0"

echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
