# Stand-in for the Bowditch Plot & Adjust desktop app: no window, it only
# parses its command line and prints each file name it is given.
import argparse

parser = argparse.ArgumentParser()
parser.add_argument("--headless-check", action="store_true")
parser.add_argument("files", nargs="*")
for name in parser.parse_args().files:
    print(name)
