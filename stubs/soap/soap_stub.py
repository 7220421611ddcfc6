#!/usr/bin/env python3
"""Stand-in for the public-administration SOAP services the routes call, on 127.0.0.1 (https with --cert/--key).

It answers each operation from what it was sent and from what it holds in --dir:
  ZT travel advances     anticipi.json (a list of advances, the 23 fields each; "PAGATO" is set when paid)
  NextFinance treasury   giornale.json (cash movements with "Data"), lotti.json (batches sent and their outcomes)
  DOCAREA records office titolario.json (Titolo, Classe, Sottoclasse, Descrizione), documenti.json, sessions ended
  PlugAndPay payments    servizi.json (CodiceEnte, CodiceServizio, DescrizioneServizio), accertamenti.json (the
                         configurations created and their associations with services), posizioni.json (IUV ->
                         position of an ente), flussi.json (flow id -> IUVs of an ente)
  Sistema TS 730         invii.json: the expense files received (Basic credentials --ts-user/--ts-password, PIN
                         and fiscal codes decrypted with --ts-key), each with its protocol; outcomes, the error
                         detail (a zipped CSV) and the PDF receipt are answered from them. MTOM requests get MTOM replies.
A DIME request (application/dime) carries the envelope in its first record and the attachments after it; the
attachments are stored in --dir.

    python3 stubs/soap/soap_stub.py --port 8443 --dir /tmp/soap [--cert server.crt --key server.key] [--token T]
"""
import argparse
import base64
import datetime
import email.parser
import io
import json
import os
import re
import ssl
import struct
import subprocess
import threading
import urllib.parse
import zipfile
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape

SOAP11 = "http://schemas.xmlsoap.org/soap/envelope/"
ZT_ELENCO = "urn:zt:hftr_qstanticipi_uff_ws"
ZT_EROGA = "urn:zt:hftr_fanteroga"
NEXTFINANCE = "urn:nextfinance"
DOCAREA = "http://tempuri.org/"
PNP_CONFIG = "http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti"
PNP_FINANCE = "http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria"
TS_INVIO = "http://ejb.invioTelematicoSS730p.sanita.finanze.it/"
TS_ESITO = "http://esitoinvio.p730.sanita.sogei.it/"
TS_ERRORI = "http://dettaglioerrori.p730.sanita.sogei.it/"
TS_RICEVUTA = "http://ricevutapdf.p730.sanita.sogei.it/"
ZT_FIELDS = ("IDCOMPANY IDEMPLOY ANNO NRTRASFERTA CPROWNUM DS_AZIENDA NOME_DIP COD_FISCALE DATAPARTENZA ORAPARTENZA "
             "CITTAPARTENZA CITTAARRIVO DATARITORNO ORARITORNO MOTIVAZIONE MODALITA DS_MODALITA IMPORTO DIVISA "
             "CONTROVALORE IBAN CODUGEANT CODIMPEGNO").split()
LOCK = threading.Lock()


def local(tag):
    return tag.split("}")[-1]


def find(element, name):
    """The first descendant with that local name, whatever its namespace."""
    return next((e for e in element.iter() if local(e.tag) == name), None)


def children(element):
    """The element's children by local name, as text."""
    return {local(c.tag): (c.text or "") for c in element}


def parse_dime(body):
    """The records of a DIME message as (type, data)."""
    records, offset = [], 0
    while offset < len(body):
        flags, type_format, options, id_len, type_len, data_len = struct.unpack(">BBHHHI", body[offset:offset + 12])
        offset += 12
        pad = lambda n: (n + 3) // 4 * 4
        offset += pad(options) + pad(id_len)
        record_type = body[offset:offset + type_len].decode("ascii")
        offset += pad(type_len)
        records.append((record_type, body[offset:offset + data_len]))
        offset += pad(data_len)
        if flags & 0x02:
            break
    return records


def parse_mtom(content_type, body):
    """The root part of an MTOM message, with each xop:Include replaced by its part's bytes in base64."""
    if "boundary" not in content_type:
        # The MIME headers are in the body.
        message = email.parser.BytesParser().parsebytes(body)
    else:
        message = email.parser.BytesParser().parsebytes(b"Content-Type: " + content_type.encode() + b"\r\n\r\n" + body)
    parts = message.get_payload()
    by_id = {p.get("Content-ID", "").strip("<>"): p.get_payload(decode=True) for p in parts}
    root = parts[0].get_payload(decode=True)
    return re.sub(rb'<[\w:]*Include[^>]*href="cid:([^"]+)"[^>]*/>',
                  lambda m: base64.b64encode(by_id[urllib.parse.unquote(m.group(1).decode())]), root)


class Store:
    def __init__(self, folder):
        self.folder = folder

    def load(self, name, default):
        path = os.path.join(self.folder, name)
        if not os.path.exists(path):
            return default
        with open(path) as f:
            return json.load(f)

    def save(self, name, value):
        with open(os.path.join(self.folder, name), "w") as f:
            json.dump(value, f, indent=1)


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        attachments = []
        content_type = self.headers.get("Content-Type", "")
        self.mtom = content_type.startswith("multipart/related")
        if content_type.startswith("application/dime"):
            records = parse_dime(body)
            body, attachments = records[0][1], records[1:]
        elif self.mtom:
            body = parse_mtom(content_type, body)
        if self.path.startswith("/ts") and not self.ts_authorized():
            return self.reply(401, b"", "text/plain", [("WWW-Authenticate", 'Basic realm="ts"')])
        envelope = ET.fromstring(body)
        header = envelope.find("{%s}Header" % SOAP11)
        operation = list(envelope.find("{%s}Body" % SOAP11))[0]
        handler = getattr(self, "op_" + local(operation.tag), None)
        with LOCK:
            try:
                if handler is None:
                    raise ValueError("Operazione sconosciuta: " + local(operation.tag))
                reply = handler(operation, header, attachments)
                status = 200
            except Exception as error:  # answered as a SOAP fault
                reply = ('<s:Fault><faultcode>s:Client</faultcode><faultstring>%s</faultstring></s:Fault>'
                         % escape(str(error)))
                status = 500
        answer = ('<s:Envelope xmlns:s="%s"><s:Body>%s</s:Body></s:Envelope>' % (SOAP11, reply)).encode("utf-8")
        if self.mtom:
            boundary = "uuid:" + base64.b16encode(os.urandom(8)).decode()
            answer = (("--%s\r\nContent-Type: application/xop+xml; charset=UTF-8; type=\"text/xml\"\r\n"
                       "Content-Transfer-Encoding: binary\r\nContent-ID: <root.message@stub>\r\n\r\n" % boundary).encode()
                      + answer + ("\r\n--%s--\r\n" % boundary).encode())
            content_type = ('multipart/related; type="application/xop+xml"; boundary="%s"; start="<root.message@stub>"; '
                            'start-info="text/xml"' % boundary)
        else:
            content_type = "text/xml; charset=utf-8"
        self.reply(status, answer, content_type)

    def reply(self, status, answer, content_type, headers=()):
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(answer)))
        for key, value in headers:
            self.send_header(key, value)
        self.end_headers()
        self.wfile.write(answer)

    def log_message(self, fmt, *args):
        pass

    @property
    def store(self):
        return self.server.store

    # ZT: advances of a company, listed and paid

    def op_hftr_qstanticipi_uff_ws_TabularQuery(self, op, header, attachments):
        request = children(op)
        advances = [a for a in self.store.load("anticipi.json", [])
                    if not a.get("PAGATO") and a["IDCOMPANY"] == request.get("m_Company")]
        records = "".join("<Record>%s</Record>" % "".join("<%s>%s</%s>" % (f, escape(str(a.get(f, ""))), f) for f in ZT_FIELDS)
                          for a in advances)
        return ('<hftr_qstanticipi_uff_ws_TabularQueryResponse xmlns="%s"><Records>%s</Records>'
                '</hftr_qstanticipi_uff_ws_TabularQueryResponse>' % (ZT_ELENCO, records))

    def op_hftr_fanteroga_Run(self, op, header, attachments):
        request = children(op)
        advances = self.store.load("anticipi.json", [])
        key = ("IDCOMPANY", "IDEMPLOY", "ANNO", "NRTRASFERTA", "CPROWNUM")
        found = [a for a in advances if all(str(a[k]) == request.get("p" + k) for k in key)]
        if not found:
            result = "<esito>KO</esito><dettaglio><messaggio>Anticipo non trovato</messaggio></dettaglio>"
        elif found[0].get("PAGATO"):
            result = "<esito>KO</esito><dettaglio><messaggio>Anticipo gia' erogato</messaggio></dettaglio>"
        else:
            found[0]["PAGATO"] = {k: request.get(k) for k in ("pIMPORTO", "pIMPORTO2", "pDIVISA", "pDATAEROG", "pMODALITA", "pNOTE")}
            self.store.save("anticipi.json", advances)
            result = ("<esito>OK</esito><dettaglio><erogazione><importo>%s</importo><divisa>%s</divisa><data>%s</data>"
                      "</erogazione></dettaglio>" % tuple(escape(request.get(k, "")) for k in ("pIMPORTO", "pDIVISA", "pDATAEROG")))
        return ('<hftr_fanteroga_RunResponse xmlns="%s"><return>%s</return></hftr_fanteroga_RunResponse>'
                % (ZT_EROGA, escape("<![CDATA[<risposta>%s</risposta>]]>" % result)))

    # NextFinance: cash journal of a date range, and the outcomes of a batch

    def check_token(self, header):
        intestazione = children(header.find("{%s}IntestazioneFO" % NEXTFINANCE)) if header is not None else {}
        if self.server.token and intestazione.get("TokenAuth") != self.server.token:
            raise ValueError("Token non valido")
        return intestazione

    def op_RiceviGiornaleDiCassa(self, op, header, attachments):
        intestazione = self.check_token(header)
        request = children(op.find("{%s}request" % NEXTFINANCE))
        parse = lambda text: datetime.date.fromisoformat(text[:10]) if text else None
        dal, al = parse(request.get("DataProvvisorioDal")), parse(request.get("DataProvvisorioAl"))
        movements = [m for m in self.store.load("giornale.json", [])
                     if (dal is None or datetime.date.fromisoformat(m["Data"]) >= dal)
                     and (al is None or datetime.date.fromisoformat(m["Data"]) <= al)]
        batches = self.store.load("lotti.json", [])
        batch = {"ID_LottoInvio": len(batches) + 1, "Ente": intestazione.get("CodiceFiscaleEnte"), "Movimenti": movements, "Esiti": []}
        batches.append(batch)
        self.store.save("lotti.json", batches)
        document = "<GiornaleDiCassa>%s</GiornaleDiCassa>" % "".join(
            "<Movimento>%s</Movimento>" % "".join("<%s>%s</%s>" % (k, escape(str(v)), k) for k, v in m.items()) for m in movements)
        return ('<RiceviGiornaleDiCassaResponse xmlns="%s"><RiceviGiornaleDiCassaResult><Esito>OK</Esito>'
                '<Descrizione>%d movimenti</Descrizione><Documento>%s</Documento><ID_LottoInvio>%d</ID_LottoInvio>'
                '</RiceviGiornaleDiCassaResult></RiceviGiornaleDiCassaResponse>'
                % (NEXTFINANCE, len(movements), base64.b64encode(document.encode()).decode(), batch["ID_LottoInvio"]))

    def op_RiceviEsitiGiornaleDiCassa(self, op, header, attachments):
        self.check_token(header)
        esito = op.find("{%s}request/{%s}Esito" % (NEXTFINANCE, NEXTFINANCE))
        batch_id = int(esito.find("{%s}ID_LottoInvio" % NEXTFINANCE).text)
        documents = [children(d) for d in esito.iterfind("{%s}Documenti/{%s}Documento" % (NEXTFINANCE, NEXTFINANCE))]
        batches = self.store.load("lotti.json", [])
        found = [b for b in batches if b["ID_LottoInvio"] == batch_id]
        if not found:
            return ('<RiceviEsitiGiornaleDiCassaResponse xmlns="%s"><RiceviEsitiGiornaleDiCassaResult><Esito>KO</Esito>'
                    '<Descrizione>Lotto %d sconosciuto</Descrizione></RiceviEsitiGiornaleDiCassaResult>'
                    '</RiceviEsitiGiornaleDiCassaResponse>' % (NEXTFINANCE, batch_id))
        found[0]["Esiti"].extend(documents)
        self.store.save("lotti.json", batches)
        recorded = "".join("<Documento>%s</Documento>" % "".join("<%s>%s</%s>" % (k, escape(v), k) for k, v in d.items())
                           for d in found[0]["Esiti"])
        return ('<RiceviEsitiGiornaleDiCassaResponse xmlns="%s"><RiceviEsitiGiornaleDiCassaResult><Esito>OK</Esito>'
                '<Descrizione>%d esiti registrati</Descrizione><EsitoOutput><ID_LottoInvio>%d</ID_LottoInvio>'
                '<Documenti>%s</Documenti></EsitoOutput></RiceviEsitiGiornaleDiCassaResult>'
                '</RiceviEsitiGiornaleDiCassaResponse>' % (NEXTFINANCE, len(found[0]["Esiti"]), batch_id, recorded))

    # DOCAREA: titolario, documents inserted and numbered, protocols registered, sessions ended

    def session_error(self, token):
        if not token:
            return 1, "Token DST mancante"
        if token in self.store.load("sessioni_chiuse.json", []):
            return 2, "Sessione terminata"
        return 0, ""

    def op_GetVociTitolario(self, op, header, attachments):
        request = children(op)
        number, message = self.session_error(request.get("strDST"))
        voci = [] if number else [v for v in self.store.load("titolario.json", [])
                                  if str(v["Titolo"]) == request.get("intTitolo")
                                  and request.get("intClasse") in ("0", str(v["Classe"]))]
        return ('<GetVociTitolarioResponse xmlns="%s"><GetVociTitolarioResult><Count>%d</Count><Voci>%s</Voci>'
                '<lngErrNumber>%d</lngErrNumber><strErrString>%s</strErrString></GetVociTitolarioResult>'
                '</GetVociTitolarioResponse>' % (DOCAREA, len(voci), "".join(
                    "<VoceTitolario><Titolo>%s</Titolo><Classe>%s</Classe><Sottoclasse>%s</Sottoclasse>"
                    "<Descrizione>%s</Descrizione></VoceTitolario>" % (v["Titolo"], v["Classe"], v["Sottoclasse"], escape(v["Descrizione"]))
                    for v in voci), number, escape(message)))

    def store_document(self, request, attachments, protocol):
        documents = self.store.load("documenti.json", [])
        document = {"id": len(documents) + 1, "utente": request.get("strUserName"), "allegati": []}
        for record_type, data in attachments:
            name = "documento%d_%d.%s" % (document["id"], len(document["allegati"]) + 1, re.sub(r"\W", "", record_type))
            with open(os.path.join(self.store.folder, name), "wb") as f:
                f.write(data)
            document["allegati"].append(name)
        if protocol:
            year = datetime.date.today().year
            document["protocollo"] = {"numero": 1 + sum(1 for d in documents if d.get("protocollo", {}).get("anno") == year),
                                      "anno": year, "data": datetime.date.today().strftime("%d/%m/%Y")}
        documents.append(document)
        self.store.save("documenti.json", documents)
        return document

    def op_Inserimento(self, op, header, attachments):
        request = children(op)
        number, message = self.session_error(request.get("strDST"))
        if not number and not attachments:
            number, message = 3, "Nessun documento allegato"
        doc_id = 0 if number else self.store_document(request, attachments, False)["id"]
        return ('<InserimentoResponse xmlns="%s"><InserimentoResult><lngDocID>%d</lngDocID><lngErrNumber>%d</lngErrNumber>'
                '<strErrString>%s</strErrString></InserimentoResult></InserimentoResponse>' % (DOCAREA, doc_id, number, escape(message)))

    def op_Protocollazione(self, op, header, attachments):
        request = children(op)
        number, message = self.session_error(request.get("strDST"))
        if not number and not attachments:
            number, message = 3, "Nessun documento allegato"
        protocol = {"numero": 0, "anno": 0, "data": ""} if number else self.store_document(request, attachments, True)["protocollo"]
        return ('<ProtocollazioneResponse xmlns="%s"><ProtocollazioneResult><lngNumPG>%d</lngNumPG><lngAnnoPG>%d</lngAnnoPG>'
                '<strDataPG>%s</strDataPG><lngErrNumber>%d</lngErrNumber><strErrString>%s</strErrString>'
                '</ProtocollazioneResult></ProtocollazioneResponse>'
                % (DOCAREA, protocol["numero"], protocol["anno"], protocol["data"], number, escape(message)))

    def op_LogOut(self, op, header, attachments):
        token = children(op).get("strDST")
        number, message = self.session_error(token)
        if number:
            raise ValueError(message)
        ended = self.store.load("sessioni_chiuse.json", [])
        self.store.save("sessioni_chiuse.json", ended + [token])
        return '<LogOutResponse xmlns="%s"/>' % DOCAREA

    # PlugAndPay: configurations of accertamenti, their services, positions and flows

    def pnp(self, op, namespace, result):
        return '<%sResponse xmlns="%s"><%sResult>%s</%sResult></%sResponse>' % (
            local(op.tag), namespace, local(op.tag), result, local(op.tag), local(op.tag))

    def pnp_request(self, op):
        request = op.find("{%s}request" % PNP_CONFIG)
        if request is None:
            request = op.find("{%s}request" % PNP_FINANCE)
        return request, children(request)

    def pnp_state(self, ente):
        state = self.store.load("accertamenti.json", {})
        return state, state.setdefault(ente, {"configurazioni": {}, "associazioni": []})

    def pnp_esito(self, op, ok):
        return self.pnp(op, PNP_CONFIG, "<esito>%s</esito>" % ("OK" if ok else "KO"))

    def configurazioni(self, op, creating):
        request, fields = self.pnp_request(op)
        state, ente = self.pnp_state(fields["CodiceEnte"])
        esiti = ""
        for item in request.find("{%s}ConfigurazioniDiAccertamenti" % PNP_CONFIG):
            configurazione = children(item)
            exists = configurazione["Codice"] in ente["configurazioni"]
            error = ("Configurazione gia' esistente" if exists else "") if creating else ("" if exists else "Configurazione non trovata")
            if not error:
                ente["configurazioni"][configurazione["Codice"]] = configurazione
            esiti += ("<EsitoConfigurazioneDiAccertamento><CodiceAccertamento>%s</CodiceAccertamento><DescrizioneErrore>%s"
                      "</DescrizioneErrore><Esito>%s</Esito></EsitoConfigurazioneDiAccertamento>"
                      % (escape(configurazione["Codice"]), error, "KO" if error else "OK"))
        self.store.save("accertamenti.json", state)
        name = "EsitiCreazioneConfigurazioniDiAccertamenti" if creating else "EsitiModificaConfigurazioniDiAccertamenti"
        return self.pnp(op, PNP_CONFIG, "<%s>%s</%s>" % (name, esiti, name))

    def op_CreaConfigurazioniAccertamenti(self, op, header, attachments):
        return self.configurazioni(op, True)

    def op_ModificaConfigurazioniAccertamenti(self, op, header, attachments):
        return self.configurazioni(op, False)

    def abilita(self, op, enabled):
        request, fields = self.pnp_request(op)
        state, ente = self.pnp_state(fields["CodiceEnte"])
        configurazione = ente["configurazioni"].get(fields.get("CodiceAccertamento"))
        if configurazione:
            configurazione["Abilitato"] = "true" if enabled else "false"
            self.store.save("accertamenti.json", state)
        return self.pnp_esito(op, configurazione is not None)

    def op_AbilitaAccertamento(self, op, header, attachments):
        return self.abilita(op, True)

    def op_DisabilitaAccertamento(self, op, header, attachments):
        return self.abilita(op, False)

    def op_AssociaAccertamentoServizio(self, op, header, attachments):
        request, fields = self.pnp_request(op)
        state, ente = self.pnp_state(fields["CodiceEnte"])
        servizi = [s["CodiceServizio"] for s in self.store.load("servizi.json", []) if s["CodiceEnte"] == fields["CodiceEnte"]]
        ok = True
        for item in request.find("{%s}AccertamentiServizi" % PNP_CONFIG):
            associazione = children(item)
            if associazione["CodiceAccertamento"] not in ente["configurazioni"] or associazione["CodiceServizio"] not in servizi:
                ok = False
                continue
            ente["associazioni"] = [a for a in ente["associazioni"] if (a["CodiceServizio"], a["CodiceAccertamento"])
                                    != (associazione["CodiceServizio"], associazione["CodiceAccertamento"])] + [associazione]
        self.store.save("accertamenti.json", state)
        return self.pnp_esito(op, ok)

    def associazione(self, op, change):
        request, fields = self.pnp_request(op)
        state, ente = self.pnp_state(fields["CodiceEnte"])
        found = [a for a in ente["associazioni"] if a["CodiceServizio"] == fields.get("CodiceServizio")
                 and a["CodiceAccertamento"] == fields.get("CodiceAccertamento")]
        if found:
            change(ente["associazioni"], found[0])
            self.store.save("accertamenti.json", state)
        return self.pnp_esito(op, bool(found))

    def op_AttivaAssociazioneAccertamentoServizio(self, op, header, attachments):
        return self.associazione(op, lambda all, a: a.update(Attivo="true"))

    def op_DisattivaAssociazioneAccertamentoServizio(self, op, header, attachments):
        return self.associazione(op, lambda all, a: a.update(Attivo="false"))

    def op_AttivaAccertamentoDiDefault(self, op, header, attachments):
        def default(associazioni, chosen):
            for a in associazioni:
                if a["CodiceServizio"] == chosen["CodiceServizio"]:
                    a["Default"] = "true" if a is chosen else "false"
        return self.associazione(op, default)

    def op_ConfigurazioniAccertamentiEnteServizio(self, op, header, attachments):
        request, fields = self.pnp_request(op)
        state, ente = self.pnp_state(fields["CodiceEnte"])
        servizio = fields.get("CodiceServizio")
        rows = ""
        for codice, c in sorted(ente["configurazioni"].items()):
            associazione = [a for a in ente["associazioni"] if a["CodiceServizio"] == servizio and a["CodiceAccertamento"] == codice]
            if servizio and not associazione:
                continue
            a = associazione[0] if associazione else {}
            rows += ("<ConfigurazioniAccertamentiServizio><Abilitato>%s</Abilitato><Attivo>%s</Attivo><Codice>%s</Codice>"
                     "<Default>%s</Default><Descrizione>%s</Descrizione><PeriodoDiRiferimento>%s</PeriodoDiRiferimento>"
                     "</ConfigurazioniAccertamentiServizio>" % (c.get("Abilitato", "false"), a.get("Attivo", "false"), escape(codice),
                                                              a.get("Default", "false"), escape(c.get("Descrizione", "")),
                                                              escape(c.get("PeriodoDiRiferimento", ""))))
        return self.pnp(op, PNP_CONFIG, "<ConfigurazioniDiAccertamenti>%s</ConfigurazioniDiAccertamenti>" % rows)

    def op_ElencoServiziPerEnte(self, op, header, attachments):
        request, fields = self.pnp_request(op)
        rows = "".join("<ServizioDiIncassoPlugAndPay><CodiceEnte>%s</CodiceEnte><CodiceServizio>%s</CodiceServizio>"
                       "<DescrizioneServizio>%s</DescrizioneServizio></ServizioDiIncassoPlugAndPay>"
                       % (escape(s["CodiceEnte"]), escape(s["CodiceServizio"]), escape(s["DescrizioneServizio"]))
                       for s in self.store.load("servizi.json", []) if s["CodiceEnte"] == fields["CodiceEnte"])
        return self.pnp(op, PNP_CONFIG, "<ServiziDiIncasso>%s</ServiziDiIncasso>" % rows)

    def op_EstraiDettaglioPosizionePerIuv(self, op, header, attachments):
        request, fields = self.pnp_request(op)
        p = self.store.load("posizioni.json", {}).get(fields["CodiceEnte"], {}).get(fields.get("Identificativo"))
        if p is None:
            return self.pnp(op, PNP_FINANCE, "")
        d = p["Debitore"]
        accertamenti = "".join("<Accertamento><Codice>%s</Codice><Descrizione>%s</Descrizione><ImportoInCentesimi>%d"
                               "</ImportoInCentesimi><PeriodoDiRiferimento>%s</PeriodoDiRiferimento></Accertamento>"
                               % (escape(a["Codice"]), escape(a["Descrizione"]), a["ImportoInCentesimi"], escape(a["PeriodoDiRiferimento"]))
                               for a in p["Accertamenti"])
        return self.pnp(op, PNP_FINANCE, (
            "<Posizione><Accertamenti>%s</Accertamenti><Causale>%s</Causale><Debitore><CodiceFiscalePartitaIva>%s"
            "</CodiceFiscalePartitaIva><Indirizzo>%s</Indirizzo><Nominativo>%s</Nominativo><TipoPagatore>%s</TipoPagatore>"
            "</Debitore><IdentificativoPosizione>%s</IdentificativoPosizione><ImportoInCentesimi>%d</ImportoInCentesimi></Posizione>"
            % (accertamenti, escape(p["Causale"]), escape(d["CodiceFiscalePartitaIva"]), escape(d["Indirizzo"]), escape(d["Nominativo"]),
               d["TipoPagatore"], escape(p["IdentificativoPosizione"]), sum(a["ImportoInCentesimi"] for a in p["Accertamenti"]))))

    def op_EstraiIUVPerFlussoRiversamento(self, op, header, attachments):
        request, fields = self.pnp_request(op)
        iuvs = self.store.load("flussi.json", {}).get(fields["CodiceEnte"], {}).get(fields.get("IdentificativoFlusso"), [])
        return self.pnp(op, PNP_FINANCE, "<ElencoIuv>%s</ElencoIuv>" % "".join(
            "<IUV><Identificativo>%s</Identificativo></IUV>" % escape(i) for i in iuvs))

    # Sistema TS 730: expense files received, their outcomes, error detail and receipt

    def ts_authorized(self):
        args = self.server.args
        expected = "Basic " + base64.b64encode(("%s:%s" % (args.ts_user, args.ts_password)).encode()).decode()
        return not args.ts_user or self.headers.get("Authorization") == expected

    def ts_decrypt(self, text):
        result = subprocess.run(["openssl", "pkeyutl", "-decrypt", "-inkey", self.server.args.ts_key],
                                input=base64.b64decode(text), capture_output=True)
        if result.returncode:
            raise ValueError("Dato cifrato non valido")
        return result.stdout.decode("ascii")

    def ts_pin_error(self, pin):
        try:
            return None if self.ts_decrypt(pin) == self.server.args.ts_pin else "PIN errato"
        except ValueError as error:
            return str(error)

    def op_inviaFileMtom(self, op, header, attachments):
        request = children(op)
        error = self.ts_pin_error(request.get("pincodeInvianteCifrato"))
        invii = self.store.load("invii.json", [])
        if error:
            receipt = {"codiceEsito": "001", "descrizioneEsito": error, "protocollo": ""}
        else:
            data = base64.b64decode(request.get("documento", ""))
            with zipfile.ZipFile(io.BytesIO(data)) as archive:
                xml = ET.fromstring(archive.read(archive.namelist()[0]))
            documents = [d for d in xml.iter() if local(d.tag) == "documentoSpesa"]
            codes = [self.ts_decrypt(c.text) for d in documents for c in d.iter() if local(c.tag) == "cfCittadino"]
            errors = [c for c in codes if not re.fullmatch(r"[A-Z0-9]{16}", c)]
            protocol = "%02d%015d" % (datetime.date.today().year % 100, len(invii) + 1)
            invii.append({"protocollo": protocol, "dataInvio": datetime.datetime.now().strftime("%d-%m-%Y %H:%M:%S"),
                          "giorno": datetime.date.today().isoformat(), "nInviati": len(documents),
                          "nErrori": len(errors), "errori": errors, "nomeFile": request.get("nomeFileAllegato"),
                          "proprietario": children(find(op, "datiProprietario"))["cfProprietario"]})
            self.store.save("invii.json", invii)
            receipt = {"codiceEsito": "000", "descrizioneEsito": "Invio ricevuto", "protocollo": protocol,
                       "dimensioneFileAllegato": str(len(data))}
        receipt.setdefault("dimensioneFileAllegato", "0")
        fields = "".join("<%s>%s</%s>" % (k, escape(receipt.get(k, "")), k) for k in
                         ("codiceEsito", "descrizioneEsito", "dimensioneFileAllegato", "idErrore", "nomeFileAllegato", "protocollo"))
        return '<ns2:inviaFileMtomResponse xmlns:ns2="%s"><ns2:return>%s</ns2:return></ns2:inviaFileMtomResponse>' % (TS_INVIO, fields)

    def ts_query(self, op, namespace, answer):
        request = children(find(op, "DatiInputRichiesta"))
        error = self.ts_pin_error(request.get("pinCode"))
        found = []
        if not error:
            day = lambda text: datetime.datetime.strptime(text, "%d-%m-%Y").date().isoformat()
            for invio in self.store.load("invii.json", []):
                if request.get("protocollo") and invio["protocollo"] != request["protocollo"]:
                    continue
                if request.get("dataInizio") and not day(request["dataInizio"]) <= invio["giorno"] <= day(request["dataFine"]):
                    continue
                found.append(invio)
            error = None if found else "Nessun invio trovato"
        if error:
            result = "<esitoChiamata>1</esitoChiamata><esitiNegativi><codice>E01</codice><descrizione>%s</descrizione></esitiNegativi>" % error
        else:
            result = "<esitoChiamata>0</esitoChiamata>" + answer(found)
        return '<ns2:%sResponse xmlns:ns2="%s"><ns2:DatiOutputRichiesta>%s</ns2:DatiOutputRichiesta></ns2:%sResponse>' % (
            local(op.tag), namespace, result, local(op.tag))

    def op_EsitoInvii(self, op, header, attachments):
        return self.ts_query(op, TS_ESITO, lambda found: "".join(
            "<esitiPositivi><protocollo>%s</protocollo><dataInvio>%s</dataInvio><stato>%d</stato><descrizione>%s</descrizione>"
            "<nInviati>%d</nInviati><nAccolti>%d</nAccolti><nWarnings>0</nWarnings><nErrori>%d</nErrori></esitiPositivi>"
            % (i["protocollo"], i["dataInvio"], 3 if i["nErrori"] else 2, "Scartato in parte" if i["nErrori"] else "Accolto",
               i["nInviati"], i["nInviati"] - i["nErrori"], i["nErrori"]) for i in found))

    def op_DettaglioErrori(self, op, header, attachments):
        def csv(found):
            buffer = io.BytesIO()
            with zipfile.ZipFile(buffer, "w") as archive:
                archive.writestr(found[0]["protocollo"] + ".csv", "protocollo;cfCittadino;errore\n" + "".join(
                    "%s;%s;Codice fiscale non valido\n" % (found[0]["protocollo"], c) for c in found[0]["errori"]))
            return "<esitiPositivi><dettagliEsito><csv>%s</csv></dettagliEsito></esitiPositivi>" % base64.b64encode(buffer.getvalue()).decode()
        return self.ts_query(op, TS_ERRORI, csv)

    def op_RicevutaPdf(self, op, header, attachments):
        def pdf(found):
            i = found[0]
            text = "Ricevuta invio %s del %s: %d documenti, %d accolti" % (i["protocollo"], i["dataInvio"], i["nInviati"], i["nInviati"] - i["nErrori"])
            return "<esitiPositivi><dettagliEsito><pdf>%s</pdf></dettagliEsito></esitiPositivi>" % base64.b64encode(simple_pdf(text)).decode()
        return self.ts_query(op, TS_RICEVUTA, pdf)


def simple_pdf(text):
    """A one-page PDF showing one line of text."""
    stream = "BT /F1 12 Tf 40 780 Td (%s) Tj ET" % text.replace("(", "[").replace(")", "]")
    objects = ["<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
               "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
               "<< /Length %d >>\nstream\n%s\nendstream" % (len(stream), stream),
               "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"]
    out, offsets = "%PDF-1.4\n", []
    for n, body in enumerate(objects, 1):
        offsets.append(len(out))
        out += "%d 0 obj\n%s\nendobj\n" % (n, body)
    xref = len(out)
    out += "xref\n0 %d\n0000000000 65535 f \n" % (len(objects) + 1) + "".join("%010d 00000 n \n" % o for o in offsets)
    out += "trailer\n<< /Size %d /Root 1 0 R >>\nstartxref\n%d\n%%%%EOF\n" % (len(objects) + 1, xref)
    return out.encode("latin-1")


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=8443)
    parser.add_argument("--dir", default=".")
    parser.add_argument("--cert")
    parser.add_argument("--key")
    parser.add_argument("--token", help="the TokenAuth NextFinance requests must carry")
    parser.add_argument("--ts-user")
    parser.add_argument("--ts-password", default="")
    parser.add_argument("--ts-key", help="private key (PEM) of the certificate the routes encrypt PIN and fiscal codes with")
    parser.add_argument("--ts-pin", default="")
    args = parser.parse_args()
    os.makedirs(args.dir, exist_ok=True)
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.store, server.token, server.args = Store(args.dir), args.token, args
    if args.cert:
        context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
        context.load_cert_chain(args.cert, args.key)
        server.socket = context.wrap_socket(server.socket, server_side=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
