# Runs on each machine in its push folder: $1 is the generated config file, $2 the argument.
cp "$1" ../config.txt
echo "$2 from $1" > ../setup.out
