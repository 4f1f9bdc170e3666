# Stand-in for the phone app: connects to Presentation RC Server on port 2204 and sends command bytes.
# Usage: powershell -File stubs/phone.ps1 <address shown in the window> <byte> [<byte> ...]
# Each byte goes as a message of its own, a second apart, as the server reads one byte a message.
param(
    [Parameter(Mandatory = $true)][string]$Address,
    [Parameter(ValueFromRemainingArguments = $true)][byte[]]$Commands
)

$ErrorActionPreference = "Stop"
$client = New-Object System.Net.Sockets.TcpClient($Address, 2204)
$stream = $client.GetStream()
foreach ($command in $Commands) {
    $stream.Write([byte[]]@($command), 0, 1)
    $stream.Flush()
    Start-Sleep -Seconds 1
}
$client.Close()
