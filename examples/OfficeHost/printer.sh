#!/bin/bash
# Sets up the "DorroLor" printer: a CUPS print queue that writes PDFs (cups-pdf, to ~/PDF),
# the stand-in for the fax printer device. Needs Debian's cups and printer-driver-cups-pdf.
set -e
pgrep -x cupsd > /dev/null || cupsd
for i in 1 2 3 4 5; do lpstat -r > /dev/null 2>&1 && break; sleep 1; done
lpstat -p DorroLor > /dev/null 2>&1 || lpadmin -p DorroLor -E -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
