#!/bin/bash
# full diagnostics of build/Graphics: markup pass + csc args, then every error through Roslyn
cd /work/wt/Graphics
out=${1:-/tmp/g/d.txt}
dotnet msbuild build/Graphics/Graphics.csproj -nologo -v:q -p:Configuration=Release -p:SkipCompilerExecution=true -p:ProvideCommandLineArgs=true -p:CustomAfterMicrosoftCommonTargets=/tmp/g/print.targets -p:BuildProjectReferences=false -t:Build > /tmp/g/msb.txt 2>&1
grep -E "error (CS|MC|NU|MSB)" /tmp/g/msb.txt | grep -v "MC2000\|MC3074\|MC1000" | head -5
cd build/Graphics && dotnet /tmp/g/diag/bin/Release/net10.0/diag.dll /tmp/g/csc.rsp /work/wt/Graphics/build/Graphics > $out
grep -E "error MC" /tmp/g/msb.txt | sed 's/^/MARKUP /' | sort -u | head -3
python3 /tmp/g/errs.py $out
