import os, subprocess, urllib.request
import pexpect

DLL = os.path.abspath("src/sample/MockLatest/bin/Debug/net10.0/MockLatest.dll")
MOCK = "http://localhost:1111/"
PAGE = open("stubs/retailer/en-us/index.html", "rb").read()
os.environ["PROXY_URL"] = "http://localhost:8080/en-us/"


def get(path, data=None):
    try:
        return urllib.request.urlopen(MOCK + path, data).read()
    except urllib.error.HTTPError as e:
        return e.code


def start(folder):
    mock = pexpect.spawn("dotnet", [DLL], cwd=folder, encoding="utf-8")
    mock.expect_exact("Started the server with " + MOCK)
    return mock


def stop(mock, *requests):
    mock.send("x")
    mock.expect_exact("\r\n".join(("Displaying all requests",) + requests))
    mock.send("x")
    mock.expect(pexpect.EOF)


def test_proxy_record_and_replay(tmp_path):
    retailer = subprocess.Popen(["python3", "-m", "http.server", "8080", "-d", "stubs/retailer"])
    mock = start(tmp_path)
    assert get("en-us/") == PAGE
    assert get("en-us/none") == 404
    retailer.kill()
    retailer.wait()
    assert get("en-us/") == PAGE
    get("__admin/mappings/save", b"")
    served = f"GET {MOCK}en-us/ 200"
    stop(mock, served, f"GET {MOCK}en-us/none 404", served)
    mock = start(tmp_path)
    assert get("en-us/") == PAGE
    stop(mock, served)
