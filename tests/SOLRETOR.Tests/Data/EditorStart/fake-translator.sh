#!/bin/sh
# Stands in for RSTranslator.exe in EditorStartTests: after a pause (so that only a caller that
# waits sees the file), writes the arguments it got to args.txt beside itself.
sleep 1
echo "$@" > "$(dirname "$0")/args.txt"
