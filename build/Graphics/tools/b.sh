#!/bin/bash
# Every error of build/Graphics (declarations and method bodies, which csc stops short of while declaration
# errors remain), counted per slice: build/Graphics/tools/b.sh [output]. Build the references once first
# (dotnet build build/Graphics/Graphics.csproj -c Release).
T=$(cd "$(dirname "$0")" && pwd); ROOT=$(cd "$T/../../.." && pwd); W=/tmp/graphics-tools$(echo "$ROOT" | tr / _); mkdir -p $W
out=${1:-$W/d.txt}
[ -f $W/diag/bin/Release/net10.0/diag.dll ] || { mkdir -p $W/diag; cp $T/Program.cs $T/Members.cs $T/diag.csproj $W/diag/; dotnet build $W/diag -c Release -nologo -v q >/dev/null; }
sed "s|/tmp/g/csc.rsp|$W/csc.rsp|" $T/print.targets > $W/print.targets
cd $ROOT
dotnet msbuild build/Graphics/Graphics.csproj -nologo -v:q -p:Configuration=Release -p:SkipCompilerExecution=true -p:ProvideCommandLineArgs=true -p:CustomAfterMicrosoftCommonTargets=$W/print.targets -p:BuildProjectReferences=false -t:Build > $W/msb.txt 2>&1
cd build/Graphics && dotnet $W/diag/bin/Release/net10.0/diag.dll $W/csc.rsp $ROOT/build/Graphics > $out
python3 $T/errs.py $out
