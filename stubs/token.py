#!/usr/bin/env python3
"""Stand-in for the servers that sign users in and issue their tokens.
python3 stubs/token.py CLINIC_ID USER_ID ISSUER prints an HS256 JWT signed with Jwt:Key
from src/appsettings.json, with claims ClinicId, nameid, iss and exp (an hour on)."""
import base64, hashlib, hmac, json, os, sys, time

settings = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "src", "appsettings.json")
key = json.load(open(settings))["Jwt"]["Key"].encode()
clinic_id, user_id, issuer = sys.argv[1:4]

def part(data):
    return base64.urlsafe_b64encode(data).rstrip(b"=").decode()

header = part(json.dumps({"alg": "HS256", "typ": "JWT"}).encode())
claims = part(json.dumps({"ClinicId": clinic_id, "nameid": user_id, "iss": issuer, "exp": int(time.time()) + 3600}).encode())
signature = part(hmac.new(key, f"{header}.{claims}".encode(), hashlib.sha256).digest())
print(f"{header}.{claims}.{signature}")
