# Stand-in for the update server: answers every request under http://+:80/prc/ with "<Version>+<Message>".
# Usage, as administrator: powershell -File stubs/update-server.ps1 <version> <message>; Ctrl+C stops it.
param(
    [Parameter(Mandatory = $true)][int]$Version,
    [Parameter(Mandatory = $true)][string]$Message
)

$ErrorActionPreference = "Stop"
$body = [System.Text.Encoding]::UTF8.GetBytes("$Version+$Message")
$listener = New-Object System.Net.HttpListener
$listener.Prefixes.Add("http://+:80/prc/")
$listener.Start()
try {
    while ($true) {
        $task = $listener.GetContextAsync()
        while (-not $task.AsyncWaitHandle.WaitOne(500)) { }
        $response = $task.Result.Response
        $response.ContentType = "text/plain; charset=utf-8"
        $response.ContentLength64 = $body.Length
        $response.OutputStream.Write($body, 0, $body.Length)
        $response.Close()
    }
}
finally {
    $listener.Stop()
}
